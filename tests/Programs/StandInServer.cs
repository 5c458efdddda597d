using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using ELVAZO.NetworkClient.Model;
using Xunit;

namespace ELVAZO.Tests.Programs
{
    public static class StandInServer
    {
        /// <summary>
        /// A port of 127.0.0.1 that is free now.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// The scenario of that name in stubs/DucpServer/szenarien.
        /// </summary>
        public static string Scenario(string name)
        {
            string dir = ProgramRunner.OutputDir;
            while (!File.Exists(Path.Combine(dir, "ELVAZO.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return Path.Combine(dir, "stubs", "DucpServer", "szenarien", name);
        }

        /// <summary>
        /// Starts the stand-in DUCP server with the scenario file on a free port of 127.0.0.1 and returns once it waits.
        /// </summary>
        public static Process Start(string scenarioFile, out int port)
        {
            TrustCertificate();
            port = FreePort();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramRunner.OutputDir, "DucpServer.exe") + "\" \"" + scenarioFile + "\" " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = System.Text.Encoding.UTF8;
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            Process server = Process.Start(start);
            server.StandardOutput.ReadLine();
            return server;
        }

        /// <summary>
        /// This machine trusts the stand-in's self-signed certificate for 127.0.0.1, as a site trusts its host's
        /// (once for the test run).
        /// </summary>
        public static X509Certificate2 TrustCertificate()
        {
            return Trusted.Value;
        }

        private static readonly Lazy<X509Certificate2> Trusted = new Lazy<X509Certificate2>(() =>
        {
            var certificate = new X509Certificate2(Path.Combine(ProgramRunner.OutputDir, "DucpServer.pfx"), "");
            string pem = Path.GetTempFileName();
            File.WriteAllText(pem, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
            using (Process sync = Process.Start(new ProcessStartInfo("cert-sync", "--quiet --user \"" + pem + "\"") { UseShellExecute = false }))
            {
                sync.WaitForExit();
            }
            File.Delete(pem);
            return certificate;
        });

        /// <summary>
        /// Plays the scenario file to the adapter's session, logged on as user tester to library ELVLIB, and returns
        /// what the server received once the session has ended.
        /// </summary>
        public static string RunSession(string scenarioFile, ELVAZO.NetworkClient.DUCPAdapter.DUCPAdapter adapter, SessionData sessionData)
        {
            int port;
            using (Process server = Start(scenarioFile, out port))
            {
                sessionData.ConfigClient.ServerAddress = "127.0.0.1";
                sessionData.ConfigClient.Port = port;
                sessionData.ConfigClient.Library = "ELVLIB";
                sessionData.LoginUserId = "tester";
                sessionData.LoginPassword = "secret";
                sessionData.LoginProgram = "PGTEST";
                sessionData.LoginFkt = "3";
                sessionData.LoginLsf = "0";
                Task session = Task.Run(() => adapter.RunTerminalServerSession(sessionData));
                bool ended;
                try
                {
                    ended = session.Wait(30000);
                }
                finally
                {
                    server.Kill();
                }
                string received = server.StandardOutput.ReadToEnd();
                Assert.True(ended, received);
                return received;
            }
        }
    }
}
