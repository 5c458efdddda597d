/*
 * Tests of the session manager and of the update run of ElvazoClient.exe. The first test registers
 * the current process as a session, using a manager set up here or one that already runs. It then
 * looks the session up by process id and parses the command line that a program started from that
 * session would get, checking what passes from the registered session to the child. The second
 * test runs the executable with /update against an HTTPS server on the loopback interface, with
 * the update server in the config file rewritten for the run and restored afterwards. It checks
 * the request, the downloaded file, the cleared folder and the file handed to the desktop to open.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Model.Enums;
using ELVAZO.NetworkClient.Resources;
using ELVAZO.Tests.Programs;
using Xunit;

namespace ELVAZO.Tests.Manager
{
    using Client = ELVAZO.NetworkClient.Resources.Client;

    // ElvazoClient.exe /manager (the sessions register with it and look each other up by process id) and ElvazoClient.exe /update.
    public class ManagerTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void RegisteredSessionIsFoundByPidAndHandsItsFeaturesToTheChild(bool menu)
        {
            var data = new SessionData { ConfigClient = new ConfigClient { Name = "RUNNING", ServerAddress = "server.test" }, LoginUserId = "USER" };
            // FEA sets a bit per character; bit 20 has no name in ServerFeature
            data.ServerFeatures = ServerFeature.PR | (ServerFeature)(1L << 20);
            // With a menu screen the session registers as hidden; with a plain screen it does not.
            data.Screens.Add(menu ? new ScreenStructureMenu() : new ScreenStructure());
            bool ownManager = true;
            try
            {
                // Throws when a manager already runs, which is the case the catch below handles.
                ResourceProvider.SetupManager();
            }
            catch (Exception)
            {
                // a manager (ElvazoClient.exe /manager) already runs on this machine and serves as well
                ownManager = false;
            }
            try
            {
                ResourceProvider.RegisterInstance(data);

                var found = Client.GetInstanceByPid(Process.GetCurrentProcess().Id);
                // as started by DIASPGM (under Mono the index loses its padding in the command line)
                var child = ResourceProvider.ParseCommandLine("PGTEST0002-300-K4711 /AUTOLOGIN=" + found.ProcessId);

                Assert.Equal(menu + "|" + data.ServerFeatures + "|K4711", found.Hidden + "|" + child.ServerFeatures + "|" + child.LoginIdx);
                Assert.Contains(Client.GetActiveSessions(), x => x.ProcessId == found.ProcessId);
            }
            finally
            {
                // Only a manager that this test set up is torn down, so an outside manager keeps
                // serving.
                if (ownManager)
                {
                    ResourceProvider.DestroyManager();
                }
            }
        }

        [Fact]
        public void UpdateDownloadsTheInstallerIntoTheClearedUpdateFolderAndOpensIt()
        {
            var temp = ProgramRunner.NewFolder();
            // opened names a file that receives the path the program asks the desktop to open.
            var opened = ProgramRunner.FakeDesktop(temp);
            var updateFolder = Path.Combine(temp, "ELVAZO");
            // A subfolder and a file are left in the update folder, and the update must remove
            // them.
            Directory.CreateDirectory(Path.Combine(updateFolder, "alt"));
            File.WriteAllText(Path.Combine(updateFolder, "alt.txt"), "x");

            // the installer comes over HTTPS from a server of this machine with the certificate it trusts
            var certificate = StandInServer.TrustCertificate();
            var web = new TcpListener(IPAddress.Loopback, 0);
            web.Start();
            int port = ((IPEndPoint)web.LocalEndpoint).Port;
            string requested = null;
            var serve = new Thread(() =>
            {
                // Serves a single connection: after the TLS handshake it keeps the path from the
                // request line, reads the headers up to the empty line, answers with three bytes
                // and closes.
                using (TcpClient client = web.AcceptTcpClient())
                using (var ssl = new SslStream(client.GetStream()))
                {
                    ssl.AuthenticateAsServer(certificate);
                    var reader = new StreamReader(ssl);
                    requested = reader.ReadLine().Split(' ')[1];
                    while (reader.ReadLine() != string.Empty)
                    {
                    }
                    var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 3\r\nConnection: close\r\n\r\n");
                    ssl.Write(head, 0, head.Length);
                    ssl.Write(new byte[] { 1, 2, 3 }, 0, 3);
                }
            });
            serve.IsBackground = true;
            serve.Start();

            // the config file's setting points the update server at this machine
            var config = Path.Combine(ProgramRunner.OutputDir, "ElvazoClient.exe.config");
            var original = File.ReadAllText(config);
            try
            {
                // The config is rewritten only for this run; the finally block puts the original
                // text back even when the run fails.
                File.WriteAllText(config, original.Replace("www.client-updates.example", "127.0.0.1:" + port));
                string output;
                // The run is given temp as its folder and must end with exit code 0.
                Assert.Equal(0, ProgramRunner.Run("ElvazoClient.exe", "/update 1.2.3", temp, out output));
            }
            finally
            {
                File.WriteAllText(config, original);
                web.Stop();
            }

            var setup = Path.Combine(updateFolder, "ElvazoNetworkClientNET.msi");
            // The version argument 1.2.3 becomes the v1.2.3 folder in the requested path.
            Assert.Equal("/telnonodotnet/versions/v1.2.3/ElvazoNetworkClientNET.msi", requested);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(setup));
            // Only the installer is left in the update folder.
            Assert.Equal(new[] { setup }, Directory.GetFileSystemEntries(updateFolder));
            Assert.Equal(setup, File.ReadAllText(opened).Trim());
        }
    }
}
