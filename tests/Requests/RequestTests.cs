using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ELVAZO.NetworkClient;
using ELVAZO.NetworkClient.Controller;
using ELVAZO.NetworkClient.Exceptions;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Actions;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources;
using Xunit;

namespace ELVAZO.Tests.Requests
{
    /// <summary>
    /// The server's requests to the PC, each played by the stand-in DUCP server (stubs/DucpServer) to the
    /// controller with the DUCP adapter, as ElvazoClient.exe joins them (only the view is replaced).
    /// </summary>
    public class RequestTests
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "requests-" + Guid.NewGuid().ToString("N"));

        public RequestTests()
        {
            Directory.CreateDirectory(folder);
        }

        [Fact]
        public void CommandWithoutArgumentsRuns()
        {
            string script = Path.Combine(folder, "lauf.sh");
            File.WriteAllText(script, "#!/bin/sh\necho gelaufen > \"" + Path.Combine(folder, "ergebnis.txt") + "\"\n");
            Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();

            Run("PGTEST    -300-", null, "CMD|" + script + "|", "END||");

            Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(folder, "ergebnis.txt")), 10000));
        }

        [Fact]
        public void ExtendedIndexLeavesOutTheAutologinSwitch()
        {
            // the command line a DIASPGM (SBM) child gets: index padded to 28, then the switch
            string server = Run("PGTEST    -300-IDX1" + new string(' ', 24) + " /AUTOLOGIN=4711", null, "XIX|", "END||");

            Assert.Contains("C< XIX|IDX1" + new string(' ', 24) + "|", server);
        }

        [Fact]
        public void ExternalAppCommandLineGetsItsVariables()
        {
            string server = Run("PGTEST    -300-", sd => new FunctionAction { ChosenFunction = new ScreenFunctionExternalApp { CommandLine = "SERVER PGEXT %HOSTNAME%" } },
                "DSP|PGTEST|MASK1||1|Test|20240102030405|", "GET|", "END||");

            Assert.Contains("C< EXC|PGEXT 127.0.0.1|", server);
        }

        [Theory]
        [InlineData("PCD|Mueller AG00000123|", "PCD|Meier     00000007|", "\"Mueller AG\";123\n\"Meier\";7")]
        [InlineData("PCD|Mueller AG|00000123|", "PCD|Meier|7|", "\"Mueller AG\";123\n\"Meier\";7")]
        public void DownloadGoesIntoTheTargetFile(string record1, string record2, string records)
        {
            string target = Path.Combine(folder, "liste.csv");

            Run("PGTEST    -300-", null, "PCA|1|10|A|Kunde|11|8|S|Nummer|", record1, record2, "PCE|PGTEST|LISTE1|" + target + "|", "END||");

            Assert.Equal("\"Kunde\";\"Nummer\"\n" + records, File.ReadAllText(target, Encoding.GetEncoding(1252)).Replace("\r\n", "\n").TrimEnd('\n'));
        }

        [Fact]
        public void DelayedDownloadIsFetchedBeforeTheScreen()
        {
            File.WriteAllText(Path.Combine(folder, "dok.txt"), "Dokument");
            SessionData session = null;

            string server = Run("PGTEST    -300-", sd => { session = sd; return new EnterAction(); },
                "CMD|DOWNLOADPRINT dok.txt|", "DSP|PGTEST|MASK1||1|Test|20240102030405|", "GET|", "END||");

            Assert.Contains("C< FIL|dok.txt|", server);
            Assert.Equal("Dokument", File.ReadAllText(Path.Combine(ResourceProvider.GetSessionTempDir(session), "dok.txt")));
            Assert.Null(session.DelayedDownload);
        }

        [Fact]
        public void UploadSendsTheLocalFile()
        {
            string file = Path.Combine(folder, "daten.bin");
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 13, 9, 0, 255 });

            string server = Run("PGTEST    -300-", null, "PCU|" + file + "|", "END||");

            Assert.Contains("C< 7| (7 Bytes empfangen)", server);
        }

        [Theory]
        [InlineData("kunden.csv&CONVERT")]
        [InlineData("kunden.xlsx&MSEXCELTOXML")]
        public void UploadConvertsThroughGalsaVan(string request)
        {
            // GalsaVan.exe, the layout DIASPLUS.TXT and the configuration MsExcelToXml.xml lie in the client's folder, as the build puts them
            File.WriteAllLines(Path.Combine(folder, "kunden.csv"), new[] { "KUNDEN", "NAME;PLZ", "Mueller AG;8001" });
            using (var book = new ClosedXML.Excel.XLWorkbook())
            {
                var sheet = book.AddWorksheet("KUNDEN");
                sheet.Cell(1, 1).Value = "NAME";
                sheet.Cell(2, 1).Value = "Mueller AG";
                sheet.Cell(1, 2).Value = "PLZ";
                sheet.Cell(2, 2).Value = 8001;
                book.SaveAs(Path.Combine(folder, "kunden.xlsx"));
            }

            string server = Run("PGTEST    -300-", null, "PCU|" + Path.Combine(folder, request) + "|", "END||");

            string converted = Path.Combine(folder, "kunden.xml");
            if (request.EndsWith("&CONVERT"))
            {
                var session = new SessionData { ConfigClient = new ConfigClient { ServerAddress = "127.0.0.1", Library = "ELVLIB" }, LoginUserId = "tester" };
                converted = Path.Combine(Directory.GetDirectories(ResourceProvider.GetSessionTempDir(session), "work_*").OrderBy(Directory.GetCreationTimeUtc).Last(), "KUNDEN");
            }
            Assert.Contains("Mueller AG", File.ReadAllText(converted));
            long size = new FileInfo(converted).Length;
            Assert.Contains("C< " + size + "| (" + size + " Bytes empfangen)", server);
        }

        [Theory]
        [InlineData('1', "alt", "ziel.txt", "neu")]
        [InlineData(' ', "alt", "ziel.txt", "alt")]
        [InlineData('2', "alt", "ziel (1).txt", "neu")]
        [InlineData('2', null, "ziel.txt", "neu")]
        public void CopyFollowsItsMode(char mode, string existing, string destinationName, string content)
        {
            string source = Path.Combine(folder, "quelle.txt");
            File.WriteAllText(source, "neu");
            string destination = Path.Combine(folder, "ziel.txt");
            if (existing != null)
            {
                File.WriteAllText(destination, existing);
            }

            string server = Run("PGTEST    -300-", null, "PCT|" + source + "|" + destination + "|" + mode + "|", "END||");

            Assert.Contains("C< PCT|" + Path.Combine(folder, destinationName) + "|", server);
            Assert.Equal(content, File.ReadAllText(Path.Combine(folder, destinationName)));
        }

        [Fact]
        public void MultimediaLinksAreCreatedAndCleared()
        {
            string file = Path.Combine(folder, "bild.png");
            File.WriteAllText(file, "x");
            string links = null;

            Run("PGTEST    -300-", sd =>
            {
                links = Path.Combine(ResourceProvider.GetSessionTempDir(sd), "Multimedia");
                Assert.True(File.Exists(Path.Combine(links, "bild.png.lnk")));
                return new EnterAction();
            }, "FLR|~CLEAR|", "FLR|" + file + "|", "DSP|PGTEST|MASK1||1|Test|20240102030405|", "GET|", "FLR|~CLEAR|", "END||");

            Assert.Empty(Directory.GetFiles(links));
        }

        [Fact]
        public void ArchiveRequestIsRefusedWithoutArchiveProgram()
        {
            var error = Assert.Throws<NetworkClientException>(() => Run("PGTEST    -300-", null, "ARC|ARCHIV1|Rechnung|RE|NR|NR=1|", "END||"));

            Assert.IsType<NDde.DdeException>(error.InnerException);
        }

        [Fact]
        public void SettingsAndPolicyAreSaved()
        {
            SessionData session = null;

            Run("PGTEST    -300-", sd => { session = sd; return new EnterAction(); },
                "FEA|001|", "CCG||||*DDXP|12345678geheim    1|", "POL|B||", "POL|D|ERLAUBT1|", "POL|D|ERLAUBT2|", "POL|E||",
                "DSP|PGTEST|MASK1||1|Test|20240102030405|", "GET|", "END||");

            using (var config = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\VB and VBA Program Settings\ELVAZOClient\" + session.ConfigClient.Name))
            {
                Assert.Equal("12345678", config.GetValue("DDXPAdr"));
                Assert.Equal("geheim", config.GetValue("DDXPPwd"));
            }
            Assert.Equal(new[] { "ERLAUBT1", "ERLAUBT2" }, ResourceProvider.ReadPolicy(session).Where(x => x != ""));
        }

        /// <summary>
        /// Runs the scenario lines ('|' = TAB) with the stand-in server and the controller; returns what the server printed.
        /// </summary>
        private string Run(string commandLine, Func<SessionData, ScreenAction> screenAnswer, params string[] scenario)
        {
            string scenarioFile = Path.Combine(folder, "szenario.txt");
            File.WriteAllLines(scenarioFile, scenario);
            int port;
            using (Process server = ELVAZO.Tests.Programs.StandInServer.Start(scenarioFile, out port))
            {
                var controller = new NetworkClientController { Adapter = new ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter(), View = new TestView(port, screenAnswer) };
                try
                {
                    controller.StartProgram(commandLine);
                }
                finally
                {
                    Thread.Sleep(200);
                    server.Kill();
                }
                return server.StandardOutput.ReadToEnd();
            }
        }

        /// <summary>
        /// The view's part: logs on to the stand-in server, answers screens and messages.
        /// </summary>
        private class TestView : INetworkClientView
        {
            private readonly int port;
            private readonly Func<SessionData, ScreenAction> screenAnswer;

            public TestView(int port, Func<SessionData, ScreenAction> screenAnswer)
            {
                this.port = port;
                this.screenAnswer = screenAnswer ?? (sd => new EnterAction());
            }

            public ScreenAction RequestLoginData(LoginInformation loginInformation, SessionData sessionData)
            {
                sessionData.ConfigClient = new ConfigClient { Name = "REQUESTS", ServerAddress = "127.0.0.1", Port = port, Library = "ELVLIB" };
                sessionData.LoginUserId = "tester";
                sessionData.LoginPassword = "secret";
                return new EnterAction();
            }

            public ScreenAction RequestScreen(SessionData sessionData)
            {
                return sessionData.Message != null ? new MessageAction { Answer = MessageAnswer.Ok } : screenAnswer(sessionData);
            }

            public int BuildScreenAndCalcContainerSize(SessionData sessionData)
            {
                return 10;
            }

            public void Init(SessionData sessionData) { }
            public void Uninit() { }
            public void HideLogin(SessionData sessionData) { }
            public void Setup(SessionData sessionData) { }
            public ScreenAction ShowDialog(SessionData sessionData, ScreenDialog screenDialog) { return null; }
            public void ShowStatus(SessionData sessionData) { }
            public void DisplayError(SessionData sessionData, string message) { }
        }
    }
}
