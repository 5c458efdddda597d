// Stand-in DUCP server (a host that cannot be had; not the real server): plays a scenario file to the ELVAZO client and prints what the client answers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace ELVAZO.Stubs.DucpServer
{
    /// <summary>
    /// mono DucpServer.exe &lt;Szenariodatei&gt; &lt;Port&gt; [HTTP-Ordner]
    /// Listens on 127.0.0.1:&lt;Port&gt;, one session at a time. Each session: the USR login (plain or inside
    /// TLS with DucpServer.pfx, a self-signed certificate for 127.0.0.1 made with openssl), the OK login
    /// line, then the scenario lines. With a folder, plain HTTP on 127.0.0.1:80 serves /menufile,
    /// /Icons/&lt;Name&gt; and /GetFile?file=&lt;Name&gt; from it; FIL requests of the client are served from it too
    /// (else from the scenario's folder).
    /// </summary>
    internal static class Program
    {
        internal static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        private static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Aufruf: mono DucpServer.exe <Szenariodatei> <Port> [HTTP-Ordner]");
                return 1;
            }
            string[] scenario = File.ReadAllLines(args[0], Encoding.UTF8);
            string folder = args.Length > 2 ? args[2] : Path.GetDirectoryName(Path.GetFullPath(args[0]));
            if (args.Length > 2)
            {
                ServeHttp(folder);
            }
            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[1], CultureInfo.InvariantCulture));
            listener.Start();
            Console.WriteLine("DUCP-Server wartet auf 127.0.0.1:" + args[1]);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try
                    {
                        new Session(client, folder).Run(scenario);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Sitzung abgebrochen: " + ex.Message);
                    }
                }
                Console.WriteLine("Sitzung beendet");
            }
        }

        private static void ServeHttp(string folder)
        {
            var http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:80/");
            http.Start();
            var thread = new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = http.GetContext();
                    string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                    string name = path == "/menufile" ? "menufile"
                        : path.StartsWith("/Icons/") ? path.Substring(7)
                        : path == "/GetFile" ? context.Request.QueryString["file"] : null;
                    string file = name == null ? null : Path.Combine(folder, Path.GetFileName(name));
                    if (file != null && File.Exists(file))
                    {
                        byte[] data = File.ReadAllBytes(file);
                        context.Response.Headers[HttpResponseHeader.LastModified] = File.GetLastWriteTimeUtc(file).ToString("R");
                        context.Response.OutputStream.Write(data, 0, data.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    Console.WriteLine("HTTP " + context.Request.RawUrl + " " + context.Response.StatusCode);
                    context.Response.Close();
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }

    /// <summary>
    /// One client connection. Scenario lines: '|' stands for TAB and is sent as written, then CR;
    /// "#" starts a comment. {NAME} is replaced by the DTA value of field NAME in the client's last
    /// screen answer, {FKT} by the last line the client sent (e.g. "FKT 0001", "OK").
    /// </summary>
    internal class Session
    {
        private readonly Socket socket;
        private readonly NetworkStream net;
        private readonly string folder;
        private byte[] key;
        private readonly int[] sendState = { 0, 32 };
        private readonly int[] receiveState = { 0, 32 };
        private readonly Dictionary<string, string> lastAnswer = new Dictionary<string, string>();

        public Session(TcpClient client, string folder)
        {
            socket = client.Client;
            net = client.GetStream();
            this.folder = folder;
        }

        public void Run(string[] scenario)
        {
            string login = ReadLogin();
            string[] usr = login.Split('\t');
            Console.WriteLine("C< Anmeldung " + usr[1].Trim() + " Bibliothek " + usr[3].Trim() + " Programm " + usr[4].Trim() + (key != null ? " (SSL)" : ""));
            string answer = string.Join("\t", "OK", "0.0.0", "DB1", "1", usr[3].Trim(), "BH01", "DUCP-Stand-in",
                DateTime.Now.ToString("yyyy-MM-dd-HH.mm.ss", CultureInfo.InvariantCulture), "000001", "4.1");
            Console.WriteLine("S> " + answer.Replace('\t', '|'));
            byte[] plain = Program.Ansi.GetBytes(answer + "\r");
            net.Write(plain, 0, plain.Length);

            foreach (string text in scenario)
            {
                if (text.Length == 0 || text.StartsWith("#"))
                {
                    continue;
                }
                string line = Regex.Replace(text, @"\{([^{}|]+)\}", m => lastAnswer.TryGetValue(m.Groups[1].Value, out string v) ? v : m.Value).Replace('|', '\t');
                Send(line);
                switch (line.Length >= 3 ? line.Substring(0, 3) : line)
                {
                    case "GET":
                    case "CCE":
                        ReadAnswer(false);
                        break;
                    case "BOX":
                    case "CS1":
                    case "CTS":
                    case "XIX":
                    case "CED":
                    case "PCT":
                        ReadAnswer(true);
                        break;
                    case "PCU":
                        string size = ReadLine();
                        long length = long.Parse(size.Trim('\t', ' '), CultureInfo.InvariantCulture);
                        for (long i = 0; i < length; i++)
                        {
                            ReadByte();
                        }
                        Console.WriteLine("C< " + size.Replace('\t', '|') + " (" + length + " Bytes empfangen)");
                        break;
                    case "END":
                        return;
                }
            }
        }

        /// <summary>
        /// The USR line, in plain text or (first byte 0x16, a TLS handshake) inside TLS. There the key
        /// sits at bytes 104..119; the client reads one TLS record and then goes on without TLS, so the
        /// TLS stream is left as it is (a close_notify would be read as the login answer).
        /// </summary>
        private string ReadLogin()
        {
            var first = new byte[1];
            socket.Receive(first, SocketFlags.Peek);
            if (first[0] != 0x16)
            {
                return ReadLine();
            }
            var ssl = new SslStream(net, true);
            var certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DucpServer.pfx"), "");
            ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
            var buffer = new byte[1024];
            int count = 0;
            do
            {
                count += ssl.Read(buffer, count, buffer.Length - count);
            }
            while (count < 127 || buffer[count - 1] != 13);
            key = new byte[16];
            Array.Copy(buffer, 104, key, 0, 16);
            ssl.Write(Program.Ansi.GetBytes("ACK"));
            ssl.Flush();
            return Program.Ansi.GetString(buffer, 0, count - 1);
        }

        /// <summary>
        /// Reads the client's answer: one line, or (screen answer) DTA/CCS lines up to the function line.
        /// A FIL request is served from the folder (size line, then the bytes), after which the client
        /// shows the screen again and answers anew.
        /// </summary>
        private void ReadAnswer(bool oneLine)
        {
            if (!oneLine)
            {
                lastAnswer.Clear();
            }
            while (true)
            {
                string line = ReadLine();
                Console.WriteLine("C< " + line.Replace('\t', '|'));
                string[] fields = line.Split('\t');
                if (fields[0] == "DTA" || fields[0] == "CCS")
                {
                    if (fields[0] == "DTA" && !oneLine)
                    {
                        lastAnswer[fields[1]] = fields[2];
                    }
                    continue;
                }
                if (fields[0] == "FIL" && !oneLine)
                {
                    string file = Path.Combine(folder, Path.GetFileName(fields[1]));
                    byte[] data = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                    Send(data.Length.ToString(CultureInfo.InvariantCulture));
                    Write(data);
                    Console.WriteLine("S> (" + data.Length + " Bytes " + fields[1] + ")");
                    lastAnswer.Clear();
                    continue;
                }
                lastAnswer["FKT"] = line.TrimEnd('\t').Replace('\t', ' ');
                return;
            }
        }

        private void Send(string line)
        {
            Console.WriteLine("S> " + line.Replace('\t', '|'));
            Write(Program.Ansi.GetBytes(line + "\r"));
        }

        private void Write(byte[] data)
        {
            if (key != null)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = Xor(sendState, data[i], false);
                }
            }
            net.Write(data, 0, data.Length);
        }

        private byte ReadByte()
        {
            int b = net.ReadByte();
            if (b < 0)
            {
                throw new IOException("Der Client hat die Verbindung beendet.");
            }
            return key != null ? Xor(receiveState, (byte)b, true) : (byte)b;
        }

        private string ReadLine()
        {
            var line = new MemoryStream();
            byte b;
            while ((b = ReadByte()) != 13)
            {
                line.WriteByte(b);
            }
            return Program.Ansi.GetString(line.ToArray());
        }

        /// <summary>
        /// The DUCP cipher, one state (position, last plain byte) per direction:
        /// out = in ^ key[pos-1] ^ last ^ pos, position 1..16.
        /// </summary>
        private byte Xor(int[] state, byte data, bool decrypt)
        {
            if (state[0] == 0)
            {
                state[0] = 1;
                state[1] = 32;
            }
            byte result = (byte)(data ^ key[state[0] - 1] ^ state[1] ^ state[0]);
            state[1] = decrypt ? result : data;
            state[0] = state[0] % 16 + 1;
            return result;
        }
    }
}
