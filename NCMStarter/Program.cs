/*
 * Turns command-line switches into a MaskFile, writes it to a temporary .ncm file and opens that
 * file through the system's file association. When a required value is missing, it shows a usage
 * message instead. Arguments are read from last to first, so /DATE= and /TEXT= only see a file
 * name that stands to their right. GetFileMetaData supplies the /TEXT= value by asking the
 * Shell.Application COM object for a detail column of the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ELVAZO.NetworkClient.Model;
using ELVAZO.NetworkClient.Resources;

namespace ELVAZO.NetworkClient.NCMStarter
{
    internal static class Program
    {
        /// <summary>
        ///     Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            var ncm = new MaskFile();

            var pathField = "";
            var dateiname = "";

            if (args.Length > 0)
            {
                // Walking backwards means the file name is known before the switches in front of
                // it. Example: for "/DATE=D b.txt", b.txt is read first, then D receives its write
                // date; a non-switch argument further left would replace the file name.
                for (var i = args.GetUpperBound(0); i >= args.GetLowerBound(0); i--)
                {
                    // The length checks keep Substring in range and require a non-empty value.
                    // Prefixes compare case-insensitively, and a bare "/PGM=" falls through to the
                    // file name branch.
                    if (args[i].Length > 5 && args[i].Substring(0, 5).ToUpper() == "/PGM=")
                        ncm.ProgramName = args[i].Substring(5).Trim();
                    else if (args[i].Length > 6 && args[i].Substring(0, 6).ToUpper() == "/MASK=")
                        ncm.MaskName = args[i].Substring(6).Trim();
                    else if (args[i].Length > 6 && args[i].Substring(0, 6).ToUpper() == "/PATH=")
                        pathField = args[i].Substring(6).Trim();
                    else if (args[i].Length > 6 && args[i].Substring(0, 6).ToUpper() == "/DATE=")
                    {
                        // Skipped when no existing file is known yet; the value is the last write
                        // time, for example 03.07.2021.
                        if (dateiname != "" && File.Exists(dateiname))
                            ncm.FieldData.Add(args[i].Substring(6).Trim(),
                                string.Format("{0:dd.MM.yyyy}", File.GetLastWriteTime(dateiname)));
                    }
                    else if (args[i].Length > 6 && args[i].Substring(0, 6).ToUpper() == "/TEXT=")
                    {
                        if (dateiname != "" && File.Exists(dateiname))
                            try
                            {
                                ncm.FieldData.Add(args[i].Substring(6).Trim(),
                                    GetFileMetaData(dateiname, MetaDataType.Title));
                            }
                            catch (Exception ex)
                            {
                                // A failed title read is reported on the console and the field is
                                // left out; parsing goes on.
                                Console.WriteLine("Fehler beim Auslesen des Titels.");
                                Console.WriteLine(ex);
                            }
                    }
                    else
                        dateiname = args[i].Trim();
                }
            }

            if (pathField != "" && dateiname != "" && ncm.ProgramName != "" && ncm.MaskName != "")
            {
                // The file name is stored as given, not made absolute.
                ncm.FieldData.Add(pathField, dateiname);

                // The name is fixed, so each run overwrites the previous file.
                var tempFile = Path.Combine(Path.GetTempPath(), "TempNCM.ncm");
                MaskFileProvider.WriteNcm(ncm, tempFile);

                // UseShellExecute opens the .ncm file through its file association; on Linux
                // xdg-open is that association (Mono's shell execute does not hand a file to it).
                // The launcher does not wait for that application.
                var process = new Process();
                var onUnix = Environment.OSVersion.Platform == PlatformID.Unix;
                // Quoting the path keeps a name with spaces as one xdg-open argument.
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = onUnix ? "xdg-open" : tempFile,
                    Arguments = onUnix ? "\"" + tempFile + "\"" : "",
                    UseShellExecute = true,
                    RedirectStandardOutput = false,
                    CreateNoWindow = true
                };
                process.Start();
            }
            else
            {
                MessageBox.Show(
                    "Syntax: " + Path.GetFileName(Application.ExecutablePath) +
                    " /PGM=PGxxxxxxxxxx /MASK=maske /PATH=feld [/DATE=feld] [/TEXT=feld] dateiname",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private static string GetFileMetaData(string @file, MetaDataType metaType)
        {
            // Collecting File Metadata
            var shell = (Shell32.Shell) Microsoft.VisualBasic.Interaction.CreateObject("Shell.Application");

            // Needed Metedata 
            Shell32.Folder folder = shell.NameSpace(Path.GetDirectoryName(Path.GetFullPath(@file)));
            Shell32.FolderItem fileItem = folder.ParseName(Path.GetFileName(@file));
            // The enum value is used directly as the shell detail column index; a file not found
            // in the folder yields an empty string.
            if (fileItem != null) return folder.GetDetailsOf(fileItem, (int) metaType);

            return "";
        }
    }
}
