using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ELVAZO.Tests.Programs
{
    public static class StandInServer
    {
        /// <summary>
        /// Starts the stand-in DUCP server with the scenario file on a free port of 127.0.0.1 and returns once it waits.
        /// </summary>
        public static Process Start(string scenarioFile, out int port)
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(ProgramRunner.OutputDir, "DucpServer.exe") + "\" \"" + scenarioFile + "\" " + port);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.StandardOutputEncoding = System.Text.Encoding.UTF8;
            start.EnvironmentVariables["LANG"] = "C.UTF-8";
            Process server = Process.Start(start);
            server.StandardOutput.ReadLine();
            return server;
        }
    }
}
