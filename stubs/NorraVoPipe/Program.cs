// Stand-in for NorraVoPipe.exe: reads the control file "printer;page1;page2;..." and prints each page image with CUPS `lp -d printer`.
using System;
using System.Diagnostics;
using System.IO;

namespace ELVAZO.NetworkClient.Fax
{
    static class Program
    {
        /// <summary>
        /// Returns 0 when every page was handed to the printer, else the exit code of the failed lp call.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("NorraVoPipe: Kontrolldatei fehlt.");
                return 2;
            }
            string[] parts = File.ReadAllText(args[0]).Split(';');
            string printer = parts[0];
            for (int i = 1; i < parts.Length; i++)
            {
                ProcessStartInfo psi = new ProcessStartInfo("lp", string.Format("-d \"{0}\" \"{1}\"", printer, parts[i]));
                psi.UseShellExecute = false;
                using (Process lp = Process.Start(psi))
                {
                    lp.WaitForExit();
                    if (lp.ExitCode != 0)
                    {
                        return lp.ExitCode;
                    }
                }
            }
            return 0;
        }
    }
}
