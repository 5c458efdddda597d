/*
 * Entry point with two modes. With /PRINT it prints a TIFF to a named printer and records that
 * printer's name; otherwise it opens the fax form with exactly two arguments.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ELVAZO.NetworkClient.Fax
{
    internal static class Program
    {
        static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        [STAThread]
        internal static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // The switch is compared after trimming and upper-casing, so "/print" also works; the
            // TIFF path and the printer name follow it.
            if ((args.Length >= 3) && (args[0].ToUpper().Trim() == "/PRINT"))
            {
                logger.DebugFormat("START FAX PRINT");
                try
                {
                    NorraVoDocumentPrinter.PrintNorraVoDocument(args[1], args[2]);
                    // This is written only after printing succeeds, because an exception skips
                    // this line.
                    File.WriteAllText(Path.Combine(Path.GetTempPath(),  "NorraVoPrinter.txt"), args[2]);
                    logger.DebugFormat("END");
                }
                catch (Exception ex)
                {
                    logger.Error("Fehler beim drucken eines Faxes auf den Faxdrucker.", ex);
                    // Exit code 1 tells the calling process that printing failed.
                    Environment.ExitCode = 1;
                }
            }
            else
            {
                logger.DebugFormat("START FAX");
                // Any count other than two, including none, shows the message and exits.
                if (args.Length != 2)
                {
                    logger.DebugFormat("Ungültige Anzahl an parametern empfangen. {0}", Environment.CommandLine);
                    MessageBox.Show("Dieses Programm kann nicht direkt gestartet werden.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    logger.DebugFormat("END");
                }
                else
                {
                    try
                    {
                        Application.Run(new NorraVoForm(args));
                        logger.DebugFormat("END");
                    }
                    catch (Exception e)
                    {
                        // The error is only logged; the exit code is not set here.
                        logger.Error("Fehler beim der Verarbeitung eines Faxes.", e);
                    }
                }
            }
        }
    }
}
