using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELVAZO.NetworkClient.Controller;
using ELVAZO.NetworkClient.Debug;
using ELVAZO.NetworkClient.WindowsFormsView.Slidebar;
using ELVAZO.Tests.Programs;
using Xunit;

namespace ELVAZO.Tests.Client
{
    // ElvazoClient (003 with the library): controller, DUCP adapter and Windows Forms view joined as Program.cs
    // joins them, one session against the stand-in DUCP server, the windows filled and clicked through their controls.
    public class ClientTests
    {
        /// <summary>
        /// Written only by the session thread and read by Wait on the test thread; it stays null
        /// unless StartProgram throws. xUnit builds a new instance for each test, so one test's
        /// error cannot carry into the next.
        /// </summary>
        private Exception sessionError = null;

        [Fact]
        public void SessionSendsTypedValuesAndFunctionAndEndsWithUbidx()
        {
            // The port the server listens on comes back through out and is later typed into the
            // login window.
            var server = StandInServer.Start(StandInServer.Scenario("maske.txt"), out int port);
            try
            {
                string ubidx = null;
                // The callback receives StartProgram's return value, which is checked after the
                // thread has been joined.
                var session = StartSession("PGTEST00001-300", x => ubidx = x);

                Login(port);

                // Waiting for the NAME control, not just for the form, guards against a visible
                // form whose fields are not built yet.
                var screen = WaitForForm("ScreenForm", "NAME");
                Do(screen, () =>
                {
                    Find(screen, "NAME").Text = "Huber & Soehne";
                    Find(screen, "ALTER").Text = "42";
                    ((ucSlidebar)Find(screen, "slidebar")).PerformItemClick(1);
                });

                var message = WaitForForm("MessageForm", "btnOk");
                var text = (Label)Find(message, "lbText");
                Assert.Contains("Gespeichert: Huber & Soehne, 42 Jahre", text.Text);
                // shown with its "&", as wide as the text with the "&" escaped from mnemonics
                Assert.True((bool)message.Invoke((Func<bool>)(() =>
                {
                    // A single "&" would be taken as a mnemonic and not drawn, so equal preferred
                    // sizes show that the label draws the ampersand itself. The temporary label
                    // exists only inside this Invoke and is disposed by the using.
                    using (var plain = new Label { AutoSize = true, MaximumSize = text.MaximumSize, Font = text.Font, Text = text.Text.Replace("&", "&&") })
                    {
                        return plain.PreferredSize == text.PreferredSize;
                    }
                })));
                Do(message, () => ((Button)Find(message, "btnOk")).PerformClick());

                // The thread ends when StartProgram returns; Join gives false after 30 s, which
                // fails the test.
                Assert.True(session.Join(30000));
                Assert.Equal("UBIDX-Huber & Soehne", ubidx);
            }
            finally
            {
                // Killing in finally means a failed assertion still leaves no server process
                // holding its port for the next test.
                server.Kill();
            }
            // Read after Kill, so ReadToEnd returns once the process's output is closed and holds
            // everything the server wrote.
            string sent = server.StandardOutput.ReadToEnd();
            Assert.Contains("C< DTA|NAME|Huber & Soehne|", sent);
            Assert.Contains("C< DTA|ALTER|42|", sent);
            Assert.Contains("C< FKT|0001|", sent);
            Assert.Contains("C< OK|", sent);
        }

        [Fact]
        public void CancelledLoginEndsWithoutSession()
        {
            // Starts as "" rather than null, so Assert.Null proves that the callback ran and got
            // null. No server is needed because the cancel happens before any connection.
            string ubidx = "";
            var session = StartSession("PGTEST00001-300", x => ubidx = x);
            var login = WaitForForm("LoginForm", null);
            Do(login, () => ((Button)Find(login, "btnCancel")).PerformClick());
            Assert.True(session.Join(30000));
            Assert.Null(ubidx);
        }

        [Fact]
        public void NcmFileOfNCMStarterFillsItsMaskOnce()
        {
            var temp = ProgramRunner.NewFolder();
            ProgramRunner.FakeDesktop(temp);
            var document = Path.Combine(temp, "rechnung.txt");
            File.WriteAllText(document, "x");
            string started;
            // NCMStarter runs with temp as its folder and the document as its last argument, and
            // it must exit with 0; the session below opens TempNCM.ncm from that same folder.
            Assert.Equal(0, ProgramRunner.Run("NCMStarter.exe", "/PGM=PGRECHN001 /MASK=RE01 /PATH=DOKPFAD /DATE=DOKDAT /TEXT=DOKTITEL \"" + document + "\"", temp, out started));
            // Same format the DOKDAT field is expected to show and send, taken from the document's
            // own write time.
            var date = File.GetLastWriteTime(document).ToString("dd.MM.yyyy");
            var server = StandInServer.Start(StandInServer.Scenario("ncm.txt"), out int port);
            try
            {
                // as the desktop opens the .ncm file: ElvazoClient.exe <file>
                var session = StartSession(Path.Combine(temp, "TempNCM.ncm"), x => { });
                Login(port);

                var screen = WaitForForm("ScreenForm", "DOKPFAD");
                // BETRAG is empty, so the joined text ends in "|", for example
                // "<path>|<dd.MM.yyyy>|rechnung|". The title is the file name without its
                // extension.
                Assert.Equal(document + "|" + date + "|rechnung|", string.Join("|", new[] { "DOKPFAD", "DOKDAT", "DOKTITEL", "BETRAG" }.Select(x => Find(screen, x).Text)));
                Do(screen, () => ((ucSlidebar)Find(screen, "slidebar")).PerformItemClick(0));
                // the mask's second showing keeps what the host sends
                Wait(() => (string)screen.Invoke((Func<string>)(() => screen.Text)) == "Rechnung pruefen");
                Do(screen, () => ((ucSlidebar)Find(screen, "slidebar")).PerformItemClick(0));
                var message = WaitForForm("MessageForm", "btnOk");
                Do(message, () => ((Button)Find(message, "btnOk")).PerformClick());
                Assert.True(session.Join(30000));
            }
            finally
            {
                server.Kill();
            }
            string sent = server.StandardOutput.ReadToEnd();
            // The start of the last DOKPFAD line, which belongs to the second sending. Everything
            // before it is the first sending, which must carry the starter's values, and from
            // there on the title must be empty.
            int second = sent.LastIndexOf("C< DTA|DOKPFAD|");
            Assert.Contains("C< DTA|DOKPFAD|" + document + "|", sent.Substring(0, second));
            Assert.Contains("C< DTA|DOKDAT|" + date + "|", sent.Substring(0, second));
            Assert.Contains("C< DTA|DOKTITEL|rechnung|", sent.Substring(0, second));
            Assert.Contains("C< DTA|DOKTITEL||", sent.Substring(second));
        }

        [Fact]
        public void SessionLogCarriesTheScreenMarkersTheLogViewerAnalyses()
        {
            // The log file is the one of the first FileAppender in log4net's repository, looked up
            // after GetLogger has been called.
            ELVAZO.NetworkClient.ElvazoClientLogger.GetLogger(GetType());
            var log = ((log4net.Appender.FileAppender)log4net.LogManager.GetRepository().GetAppenders().First(x => x is log4net.Appender.FileAppender)).File;
            Func<string[]> readLog = () =>
            {
                // FileShare.ReadWrite lets the file be read while the appender keeps it open. It
                // is read as UTF-7, the encoding the rewritten copy below is saved in, and split
                // on CRLF with blank entries dropped.
                using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF7))
                {
                    return reader.ReadToEnd().Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                }
            };
            // The log is shared with earlier sessions in this process, so only lines after this
            // count, taken by Skip below, belong to this session.
            int before = readLog().Length;
            var server = StandInServer.Start(StandInServer.Scenario("maske.txt"), out int port);
            try
            {
                var session = StartSession("PGTEST0001-300", x => { });
                Login(port);
                var screen = WaitForForm("ScreenForm", "NAME");
                Do(screen, () => ((ucSlidebar)Find(screen, "slidebar")).PerformItemClick(1));
                var message = WaitForForm("MessageForm", "btnOk");
                Do(message, () => ((Button)Find(message, "btnOk")).PerformClick());
                Assert.True(session.Join(30000));
            }
            finally
            {
                server.Kill();
            }

            // this session's lines as a log of their own, as the viewer reads it
            var lines = readLog().Skip(before).ToArray();
            var markers = new[] { "TIME BUILD_SCREEN_START", "SCREEN PGTEST MASK1", "TIME USER_START", "TIME USER_END" };
            // Each line's message starts after its first " - " (hence +3). Filtered to the
            // markers, the messages must be the four markers in this order, twice over.
            Assert.Equal(markers.Concat(markers), lines.Select(x => x.Substring(x.IndexOf(" - ") + 3)).Where(x => markers.Contains(x)));
            var sessionLog = Path.Combine(ProgramRunner.NewFolder(), "NCSESSION__1.log");
            // Rewritten with CRLF and UTF-7, the same line ending and encoding readLog used to
            // read it.
            File.WriteAllText(sessionLog, string.Concat(lines.Select(x => x + "\r\n")), Encoding.UTF7);
            using (var viewer = new DebugForm())
            {
                // CalculatePerformanceData is not public, so it is called through reflection with
                // an ElvazoSession over the rewritten file.
                var analysis = (PerformanceSession)typeof(DebugForm).GetMethod("CalculatePerformanceData", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(viewer, new object[] { new ElvazoSession(sessionLog) });
                Assert.Equal(new[] { "PGTEST MASK1", "PGTEST MASK1" }, analysis.Screens.Select(x => x.Name));
                // each screen's build time (BUILD_SCREEN_START to USER_START) and the user's time (USER_START to USER_END)
                Assert.All(analysis.Screens, x => Assert.Equal(new[] { PerformanceEntryType.ScreenBuildingTime, PerformanceEntryType.UserInputTime },
                    x.Entries.Select(y => y.EntryType).Where(y => y == PerformanceEntryType.ScreenBuildingTime || y == PerformanceEntryType.UserInputTime).ToArray()));
            }
        }

        /// <summary>
        /// Picks the last saved configuration and then overwrites its connection fields. All of
        /// this runs in one Invoke, so the click happens on the form's thread after every field is
        /// set.
        /// </summary>
        private void Login(int port)
        {
            var login = WaitForForm("LoginForm", null);
            Do(login, () =>
            {
                var configurations = (ComboBox)Find(login, "cbConfiguration");
                configurations.SelectedIndex = configurations.Items.Count - 1;
                Find(login, "tbServer").Text = "127.0.0.1";
                Find(login, "tbPort").Text = port.ToString();
                Find(login, "tbLibrary").Text = "ELVLIB";
                Find(login, "tbUser").Text = "tester";
                Find(login, "tbPassword").Text = "geheim";
                ((Button)Find(login, "btnLogin")).PerformClick();
            });
        }

        /// <summary>
        /// Builds the controller the way the program joins its parts. The thread is a background
        /// thread, so a hung session cannot keep the test process alive. The catch stores the
        /// exception for Wait, because an unhandled exception on a thread would end the whole
        /// process.
        /// </summary>
        private Thread StartSession(string commandLine, Action<string> ended)
        {
            var controller = new NetworkClientController
            {
                Adapter = new ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter(),
                View = new ELVAZO.NetworkClient.WindowsFormsView.WindowsFormsView()
            };
            var session = new Thread(() =>
            {
                try
                {
                    ended(controller.StartProgram(commandLine));
                }
                catch (Exception ex)
                {
                    sessionError = ex;
                }
            });
            session.IsBackground = true;
            session.Start();
            return session;
        }

        // The form with that name once it holds a control named so (any, when null).
        private Form WaitForForm(string name, string control)
        {
            Form form = null;
            // Controls.Find runs through Invoke on the form's thread. Enumerating OpenForms while
            // a window opens or closes can throw InvalidOperationException, which Wait turns into
            // "not yet".
            Wait(() => (form = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Name == name && x.Visible
                && (control == null || (bool)x.Invoke((Func<bool>)(() => x.Controls.Find(control, true).Length > 0))))) != null);
            return form;
        }

        private static Control Find(Form form, string name)
        {
            return (Control)form.Invoke((Func<Control>)(() => form.Controls.Find(name, true).First()));
        }

        private static void Do(Form form, Action action)
        {
            form.Invoke(action);
        }

        private void Wait(Func<bool> condition)
        {
            Func<bool> met = () =>
            {
                try
                {
                    return condition();
                }
                catch (InvalidOperationException)
                {
                    return false; // a window opening or closing meanwhile
                }
            };
            // Polls up to 300 times 100 ms, about 30 s, and checks for a session error each round.
            // If the condition holds at, say, the fifth poll, the loop stops there.
            for (int i = 0; i < 300 && !met(); i++)
            {
                Assert.Null(sessionError);
                Thread.Sleep(100);
            }
            // Checked once more after the loop, so a timeout fails here with a plain assertion.
            Assert.True(met());
        }
    }
}
