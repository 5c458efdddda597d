/*
 * Runs the import tool from the command line: it loads the log4net configuration embedded in the
 * assembly, then picks one of two converters by the first argument and passes them the machine
 * name and the current time. A NotSupportedException has its message written to standard error,
 * and any other exception is logged. Both cases exit with code 1. An unrecognised first argument
 * matches no case and the program exits normally.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using log4net.Config;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class Program
  {
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    [STAThread]
    public static void Main(string[] args)
    {
      // Konfiguration einlesen
      using (var configFile = Assembly.GetExecutingAssembly().GetManifestResourceStream(typeof(Program).Namespace + ".log4net.config"))
      {
        // Logging is configured first so that the startup message and any later error use this
        // configuration.
        XmlConfigurator.Configure(configFile);
      }

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(true);

      logger.Debug("Der ELVAZO Plus Import wird gestartet...");

      // args: PLUS layout source target, or MSEXCELTOXML xml config. Missing arguments throw
      // IndexOutOfRangeException, which goes to the log.
      if (args.Length >= 1)
      {
        try
        {
          switch(args[0])
          {
            case "PLUS":
              var elvazoPlusPath = args[1];
              if (!File.Exists(elvazoPlusPath))
              {
                // Throwing NotSupportedException sends a missing layout file to the plain
                // standard-error message below instead of the log.
                throw new NotSupportedException("Die ELVAZO Plus Layout Datei ist nicht vorhanden (DIASPLUS.TXT).");
              }

              var elvazoPlusLayout = File.ReadAllLines(elvazoPlusPath);
              var sourceFileName = args[2];
              var targetDir = args[3];
              // The machine name and a single timestamp are read here and handed to the converter.
              ElvazoPlusFileConverter.ConvertFile(elvazoPlusLayout, sourceFileName, targetDir, Environment.MachineName, DateTime.Now);
              break;
            case "MSEXCELTOXML":
              var msExcelXmlPath = args[1];
              var msExcelXmlConfigFilePath = args[2];
              MsExcelToXmlConverter.ConvertFile(msExcelXmlPath, msExcelXmlConfigFilePath, Environment.MachineName, DateTime.Now);
              break;
          }
        }
        catch (NotSupportedException notSupportedEx)
        {
          // Only the message text is written, with no stack trace and no trailing newline.
          Console.Error.Write(notSupportedEx.Message);
          Environment.Exit(1);
        }
        catch (Exception ex)
        {
          logger.Error("Im ELVAZO Plus Import Programm ist ein Fehler aufgetreten.", ex);
          Environment.Exit(1);
        }
      }
      else
      {
        // Run without arguments, the program only shows this message and exits with code 0.
        MessageBox.Show(
          "Dieses Programm kann nicht direkt gestartet werden.",
          Application.ProductName,
          MessageBoxButtons.OK,
          MessageBoxIcon.Error);
      }
    }
  }
}
