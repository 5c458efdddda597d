/*
 * Tests of the session-log viewer's debug form: it lists the logs in the folder named by the
 * shared LogPath setting, works out the performance figures of a single log and uploads faulty
 * logs to a log service. Each test writes its logs into a fresh temp folder in the client's own
 * format and points the setting at that folder. Only then does it run the form's private handlers,
 * which it reaches by reflection through Call and Field because the form is never shown. The
 * upload tests answer the service's requests from an HttpListener on a free loopback port and
 * record each request for comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ELVAZO.NetworkClient.Debug;
using Xunit;
using DebugSettings = ELVAZO.NetworkClient.Debug.Properties.Settings;

namespace ELVAZO.Tests.LogViewer
{
    // The session-log viewer (004): the list of a log folder, the performance figures of a log, the upload of faulty logs.
    public class LogViewerTests
    {
        /// <summary>
        /// The line logged when the login is sent. Its tab-separated fields carry padded user and
        /// library names, and the upload test expects them back, trimmed, as the user and data
        /// query values.
        /// </summary>
        const string Login = "310 [1] NETWORK P - S: USR\tMUELLER   \t**********\tDATENLIB  \tMENU      \t";
        /// <summary>
        /// Each line starts with a millisecond offset from the session start. Together they give
        /// the figures checked in PerformanceFiguresOfOneLog: 300 - 100 connecting, 900 - 300
        /// server answer, 950 - 900 receiving, 1200 - 1000 screen building and 3200 - 1200 user
        /// input.
        /// </summary>
        static readonly string[] Sample =
        {
            "0 [1] KEY P - START SESSION", "100 [1] KEY D - TIME CONNECTING", "300 [1] KEY D - TIME SEND_LOGIN", Login,
            "900 [1] KEY x - TIME RECEIVING_LOGIN", "950 [1] KEY x - TIME RECEIVED_LOGIN", "1000 [1] KEY x - SCREEN MENU01",
            "1000 [1] KEY x - TIME BUILD_SCREEN_START", "1200 [1] KEY x - TIME USER_START", "3200 [1] KEY x - TIME USER_END",
        };

        static string NewFolder()
        {
            // A GUID in the name keeps every test's folder apart, so no list holds the logs of
            // another test.
            var dir = Path.Combine(Path.GetTempPath(), "elvazo-logviewer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Writes a log as the client does (UTF-7, CRLF); minutesAgo > 0 dates its last write back.
        static string WriteLog(string dir, DateTime start, string suffix, IEnumerable<string> lines, int minutesAgo)
        {
            // The name carries the session start as a Windows file time, followed by a suffix such
            // as _DEBUG.
            var file = Path.Combine(dir, "NCSESSION__" + start.ToFileTime() + suffix + ".log");
            // Each line ends in CRLF, the last one included. The text is written in UTF-7, the
            // same encoding the upload test's server uses to read request bodies.
            File.WriteAllText(file, string.Concat(lines.Select(l => l + "\r\n")), Encoding.UTF7);
            if (minutesAgo > 0)
            {
                // Only a positive count dates the file back. A count of 0 leaves it written just
                // now, which is how the first test's log still reads as running.
                File.SetLastWriteTime(file, DateTime.Now.AddMinutes(-minutesAgo));
            }
            return file;
        }

        /// <summary>
        /// Looks up a private instance method by name and invokes it. An exception thrown inside
        /// reaches the caller wrapped in a TargetInvocationException.
        /// </summary>
        static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        static T Field<T>(object target, string name)
        {
            // Reads a private instance field by name and casts it to T; a wrong T fails with an
            // InvalidCastException.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        [Fact]
        public void ListShowsNewestFirstColouredByState()
        {
            var dir = NewFolder();
            var t = new DateTime(2024, 1, 15, 10, 30, 0);
            // Three logs an hour apart: an ended _DEBUG log dated back an hour, a faulty log with
            // an ERROR line dated back half an hour, and a log of three lines with no END that is
            // written just now.
            WriteLog(dir, t, "_DEBUG", Sample.Concat(new[] { "5000 [1] KEY P - END" }), 60);
            WriteLog(dir, t.AddHours(1), "", Sample.Concat(new[] { "3300 [1] ERROR P - Verbindung verloren" }), 30);
            WriteLog(dir, t.AddHours(2), "", Sample.Take(3), 0);
            // All form instances share this setting, so it must be set before the load handler
            // reads it.
            DebugSettings.Default["LogPath"] = dir;
            using (var form = new DebugForm())
            {
                Call(form, "DebugForm_Load", form, EventArgs.Empty);
                var rows = Field<ListView>(form, "listView").Items.Cast<ListViewItem>().ToList();
                // Newest first: the running log is light blue, the faulty one light salmon and the
                // ended one white. Each row shows Ja in exactly one of its three state columns.
                Assert.Equal(new[] { Color.LightBlue, Color.LightSalmon, Color.White }, rows.Select(r => r.BackColor));
                Assert.Equal(new[] { "Ja|Nein|Nein", "Nein|Ja|Nein", "Nein|Nein|Ja" },
                    rows.Select(r => r.SubItems[1].Text + "|" + r.SubItems[2].Text + "|" + r.SubItems[3].Text));
                // The running session opens its tab at once, with its lines.
                var tabs = Field<TabControl>(form, "tabControl");
                // The first tab plus the tab of the running session, whose Tag holds the session
                // control with all three lines.
                Assert.Equal(2, tabs.TabCount);
                Assert.Equal(3, ((ucElvazoSession)tabs.TabPages[1].Tag).LogEntryCount);
            }
        }

        [Fact]
        public void PerformanceFiguresOfOneLog()
        {
            var dir = NewFolder();
            var file = WriteLog(dir, DateTime.Now, "", Sample.Concat(new[] { "5000 [1] KEY P - END" }), 1);
            using (var form = new DebugForm())
            {
                var session = (PerformanceSession)Call(form, "CalculatePerformanceData", new ElvazoSession(file));
                // START at 0 and END at 5000 give 5 s. START and TIME CONNECTING at 100 give the
                // startup time.
                Assert.Equal(TimeSpan.FromSeconds(5), session.Duration);
                Assert.Equal(TimeSpan.FromMilliseconds(100), session.StartupTime);
                PerformanceScreen screen = Assert.Single(session.Screens);
                Assert.Equal("MENU01", screen.Name);
                // The entries keep the order of the log, one per pair of TIME stamps, each being
                // the difference of the offsets noted at Sample.
                Assert.Equal("Connecting 200, ServerAnswerTimeLogin 600, ReceivingAndCalculatingTimeLogin 50, ScreenBuildingTime 200, UserInputTime 2000",
                    string.Join(", ", screen.Entries.Select(e => e.EntryType + " " + e.Time.TotalMilliseconds)));
                // The analyzer window builds its figures text from the Screen it is given, one
                // figure per line, in seconds with three decimals: 2000 ms reads as 2.000.
                using (var window = new PerformanceAnalyzerScreen { Screen = screen })
                {
                    // Last line: Benutzer Eingabezeit, the user's input time.
                    Assert.EndsWith("2.000 Sekunden" + Environment.NewLine, window.Controls["labelZahlen"].Text);
                }
            }
        }

        [Fact]
        public void PerformanceWindowCountsMinutesInSeconds()
        {
            var dir = NewFolder();
            // The first nine sample lines keep USER_START at 1200. The new USER_END at 76200 makes
            // the user input 76200 - 1200 = 75000 ms, more than a minute.
            var lines = Sample.Take(9).Concat(new[] { "76200 [1] KEY x - TIME USER_END", "80000 [1] KEY P - END" });
            var file = WriteLog(dir, DateTime.Now, "", lines, 1);
            using (var form = new DebugForm())
            {
                var session = (PerformanceSession)Call(form, "CalculatePerformanceData", new ElvazoSession(file));
                using (var window = new PerformanceAnalyzerScreen { Screen = Assert.Single(session.Screens) })
                {
                    // Gesamte Antwortzeit 76.100 - 75.000, Benutzer Eingabezeit 75.000 (1 min 15 s).
                    Assert.EndsWith("1.100 Sekunden" + Environment.NewLine + "75.000 Sekunden" + Environment.NewLine, window.Controls["labelZahlen"].Text);
                }
            }
        }

        // Lines of a multi-line message (an exception's text) carry no stamp, even where they hold " - ".
        [Fact]
        public void ContinuationLinesAreShownRawAndSkippedByThePerformanceAnalysis()
        {
            var dir = NewFolder();
            // The ERROR line is followed by two lines with no offset or tag. Both hold the " - "
            // that separates a stamped line's header from its message.
            var file = WriteLog(dir, DateTime.Now, "", Sample.Concat(new[] { "3300 [1] ERROR P - Taste nicht belegt",
                "Fehler: unbekannter KEY F25 - Taste nicht belegt", "System.IO.IOException: Die Verbindung wurde unterbrochen - Host antwortet nicht" }), 0);
            DebugSettings.Default["LogPath"] = dir;
            using (var form = new DebugForm())
            {
                Call(form, "DebugForm_Load", form, EventArgs.Empty);
                var tab = (ucElvazoSession)Field<TabControl>(form, "tabControl").TabPages[1].Tag;
                // Ten sample lines plus three: each continuation line counts as an entry of its
                // own.
                Assert.Equal(13, tab.LogEntryCount);
                var last = Field<ListView>(tab, "listView").Items.Cast<ListViewItem>().Last();
                // The last row leaves its first column empty and puts the whole raw line into the
                // message column, without splitting it at its " - ".
                Assert.Equal("|System.IO.IOException: Die Verbindung wurde unterbrochen - Host antwortet nicht", last.Text + "|" + last.SubItems[4].Text);

                var session = (PerformanceSession)Call(form, "CalculatePerformanceData", new ElvazoSession(file));
                // Still the five figures of Sample, because neither continuation line is taken for
                // a TIME stamp.
                Assert.Equal(5, Assert.Single(session.Screens).Entries.Count);
            }
        }

        [Theory]
        [InlineData("START MANAGER")]
        [InlineData("START UPDATE")]
        [InlineData("START")]
        public void PerformanceSkipsLogsOtherThanSessions(string start)
        {
            var dir = NewFolder();
            // Only the start line differs from a session log; the TIME CONNECTING line after it is
            // not enough to count as a session.
            var file = WriteLog(dir, DateTime.Now, "", new[] { "0 [1] KEY P - " + start, "100 [1] KEY D - TIME CONNECTING" }, 1);
            using (var form = new DebugForm())
            {
                // Each start other than START SESSION, the bare START included, yields null
                // instead of a session.
                Assert.Null(Call(form, "CalculatePerformanceData", new ElvazoSession(file)));
            }
        }

        [Fact]
        public void UploadSendsOnlyFaultyLogsTheServiceLacks()
        {
            var dir = NewFolder();
            var t = new DateTime(2024, 1, 15, 10, 30, 0);
            // Two logs: an ended one and a faulty one with an ERROR line. Only the faulty one is
            // expected at the service.
            WriteLog(dir, t, "", Sample.Concat(new[] { "5000 [1] KEY P - END" }), 60);
            var faulty = WriteLog(dir, t.AddHours(1), "", Sample.Concat(new[] { "3300 [1] ERROR P - Verbindung verloren" }), 30);
            // HttpListener cannot take port 0, so a TcpListener borrows a free loopback port from
            // the system and then frees it again for the HttpListener.
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var requests = new List<string>();
            // The server thread captures this variable, so changing it later changes the answer to
            // every following request.
            var answer = "NO";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                listener.Start();
                new Thread(() =>
                {
                    // Serves until the listener stops. GetContext then throws, and the empty catch
                    // lets the loop end at the next IsListening check.
                    while (listener.IsListening)
                    {
                        try
                        {
                            var ctx = listener.GetContext();
                            // The body is read as UTF-7, the log's own encoding. A request is
                            // marked +log when it carries the faulty log's error text.
                            var body = new StreamReader(ctx.Request.InputStream, Encoding.UTF7).ReadToEnd();
                            lock (requests) requests.Add(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + (body.Contains("Verbindung verloren") ? " +log" : ""));
                            var bytes = Encoding.ASCII.GetBytes(answer);
                            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                            ctx.Response.Close();
                        }
                        catch (Exception) { }
                    }
                }) { IsBackground = true }.Start();
                DebugSettings.Default["LogPath"] = dir;
                DebugSettings.Default["LogServiceUrl"] = "http://127.0.0.1:" + port + "/newsadmin/ws/";
                using (var form = new DebugForm())
                {
                    // The DoWork handler runs synchronously on this thread, with a null sender and
                    // a fresh UploadForm in the form's private field.
                    form.GetType().GetField("uploadForm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, new UploadForm());
                    var work = new DoWorkEventArgs(null);
                    Call(form, "bwLogUploader_DoWork", null, work);
                    var name = Path.GetFileName(faulty);
                    // For the faulty log, the service is first asked by library, user and file
                    // name whether it already holds the log. The NO answer makes the worker post
                    // the log's text.
                    Assert.Equal(new[] { "GET /newsadmin/ws/is_log_uploaded/?data=DATENLIB&user=MUELLER&filename=" + name,
                        "POST /newsadmin/ws/log_upload/?data=DATENLIB&user=MUELLER +log" }, requests);
                    // The result counts the logs sent, and the work is not marked as cancelled.
                    Assert.Equal(1, work.Result);
                    Assert.False(work.Cancel);

                    // Asked again, the service holds the log: nothing is sent.
                    answer = "YES";
                    requests.Clear();
                    work = new DoWorkEventArgs(null);
                    Call(form, "bwLogUploader_DoWork", null, work);
                    // With YES, only the question is asked and the log is not posted.
                    Assert.Equal(new[] { "GET /newsadmin/ws/is_log_uploaded/?data=DATENLIB&user=MUELLER&filename=" + name }, requests);
                    Assert.Equal(0, work.Result);
                }
                // Stopping the listener ends the server thread's loop.
                listener.Stop();
            }
        }

        [Fact]
        public void UploadFailureIsReported()
        {
            using (var form = new DebugForm())
            {
                form.GetType().GetField("uploadForm", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, new UploadForm());
                string shown = null;
                // A WinForms timer polls every 100 ms for the error box, meaning a visible form
                // that is neither this form nor the UploadForm.
                var timer = new System.Windows.Forms.Timer { Interval = 100 };
                timer.Tick += (s, a) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible && !(f is UploadForm));
                    if (box != null)
                    {
                        timer.Stop();
                        // The box keeps its text in the private msgbox_text field. Closing the box
                        // lets the completion handler return.
                        shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                        box.Close();
                    }
                };
                timer.Start();
                // What the worker hands on when its work throws, e.g. the log folder cannot be read.
                Call(form, "bwLogUploader_RunWorkerCompleted", null, new RunWorkerCompletedEventArgs(null, new IOException("Zugriff verweigert"), false));
                // The handler returns only after the timer has closed the box, so shown is set by
                // the time of the assertion.
                timer.Dispose();
                // The text is a fixed prefix followed by the exception's message.
                Assert.Equal("Bei der Übermittlung ist ein Fehler aufgetreten: Zugriff verweigert", shown);
            }
        }
    }
}
