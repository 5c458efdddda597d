/*
 * Reads a phone number from the raw process command line, drops the program name and every space,
 * and accepts either 7 characters or 10 characters starting with '0', whose first three are cut
 * off. An accepted number goes into a fixed-format file in the temp folder, which is then opened
 * through its file association; any other input gives a warning box instead.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ELVAZO.NetworkClient.IncomingCall
{
    class Program
    {
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Reading the whole command line rather than args keeps a number typed with spaces
            // together instead of split into several arguments.
            var cmdLine = Environment.CommandLine;

            var start = cmdLine.IndexOf(AppDomain.CurrentDomain.FriendlyName);
            if (start >= 0)
            {
                // Skips the program name and the closing quote, where the line has one.
                var skip = start + AppDomain.CurrentDomain.FriendlyName.Length;
                cmdLine = skip <= cmdLine.Length ? cmdLine.Substring(skip).TrimStart('"') : "";
            }

            var tel = "";

            cmdLine = cmdLine.Replace(" ", "");//LeerzeichenEntfernen

            if (cmdLine.Length == 7)
            {// Kurzwahl
                tel = cmdLine;
            }
            else if (cmdLine.Length == 10 && cmdLine[0] == '0')
            {//Amtsholung
                // For example, "030 1234567" becomes "0301234567" after the spaces are removed, so
                // tel is "1234567".
                tel = cmdLine.Substring(3);
            }

            if (!string.IsNullOrEmpty(tel))
            {
                var filename = Path.Combine(Path.GetTempPath(), "call-in.elvazoPgm");
                // tel is always 7 characters here, so the padding adds 21 spaces before the
                // closing "-".
                File.WriteAllText(filename, string.Format("{0}{1}{2}", "PGAAGCTELQ-300-", tel.PadRight(28, ' '), "-"));
                // Opens the file through its file association (Mono's shell execute cannot hand a file to xdg-open).
                System.Diagnostics.Process.Start(Environment.OSVersion.Platform == PlatformID.Unix
                    ? new System.Diagnostics.ProcessStartInfo("xdg-open", "\"" + filename + "\"")
                    : new System.Diagnostics.ProcessStartInfo(filename));
            }
            else
            {
                // cmdLine is shown without its spaces.
                MessageBox.Show("Es wurde keine gültige Telefonnummer empfangen. Telefonnummern müssen entweder 7-stellig (ohne Vorwahl) oder 10-stellig (mit 3-stelliger Vorwahl) übergeben werden. Leerzeichen sind nicht relevant und werden ignoriert." + Environment.NewLine + "Die Telefonnummer lautet: " + cmdLine, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }
    }
}
