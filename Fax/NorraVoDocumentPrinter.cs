using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;

namespace ELVAZO.NetworkClient.Fax
{
    /// <summary>
    /// Splits a multi-page TIFF into one BMP temp file per page and passes the files, together with
    /// the printer name, to NorraVoPipe.exe.
    /// </summary>
    static class NorraVoDocumentPrinter
    {
        static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static void PrintNorraVoDocument(string TiffFileName, string PrinterName)
        {
            string ExecutionPath = "";
            try
            {
                // If this fails the path stays empty, and the helper is then started by its bare
                // file name.
                ExecutionPath = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
            }
            catch
            {
            }
            Image img = null;
            List<string> Bitmaps = new List<string>();

            //open tiff file and get frame count
            logger.DebugFormat("NorraVo Dokument als Tiff einlesen '{0}'", TiffFileName);
            img = Image.FromFile(TiffFileName);                        
            int PageCount = img.GetFrameCount(FrameDimension.Page);
            logger.DebugFormat("{0} Seiten gesammt", PageCount);

            for (int i = 0; i < PageCount; i++)
            {
                logger.DebugFormat("Seite {0} wird zu BMP konvertiert...",i);
                //Activate IMage pages
                img.SelectActiveFrame(FrameDimension.Page, i);

                //Save BMP to Temp File
                string BitmapFileName = Path.GetTempFileName();
                logger.DebugFormat("Seite {0} wird in Datei {1} geschrieben...", i, BitmapFileName);
                // Save writes only the frame selected above. The temp file keeps its .tmp name but
                // holds BMP data.
                img.Save(BitmapFileName, ImageFormat.Bmp);
                Bitmaps.Add(BitmapFileName);
            }            
            img.Dispose();
            string ControlFile = Path.GetTempFileName();
            logger.DebugFormat("Kontrolldatei wird nach {0} geschrieben...", ControlFile);
            // Format is printer;page1;page2;..., so two pages give
            // "Fax1;C:\Temp\a.tmp;C:\Temp\b.tmp".
            File.AppendAllText(ControlFile,PrinterName + ";" + string.Join(";", Bitmaps.ToArray()));
            logger.DebugFormat("NorraVoPipe wird aufgerufen...");
            System.Diagnostics.Process p  = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.Combine(ExecutionPath, "NorraVoPipe.exe"), ControlFile));                        
            // Blocks until the helper finishes, because the page files must still exist while it
            // prints.
            p.WaitForExit();

            // The helper has finished, so the files are deleted whether it succeeded or not.
            logger.DebugFormat("Temporäre Dateien + Kontrolldatei löschen...");
            foreach (string s in Bitmaps)
                File.Delete(s);
            File.Delete(ControlFile);

            // Any exit code other than 0 counts as failure, also the negative codes of a crash.
            if (p.ExitCode != 0)
            {
                logger.DebugFormat("Fehler in der Ausführung von NorraVoPipe.exe, Exception wird ausgelöst...");
                throw new Exception("Fehler in der Ausführung von NorraVoPipe.exe");
            }
        }
    }
}
