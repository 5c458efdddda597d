/*
 * Converts between a MaskFile and the .ncm text layout. ReadNcm walks the lines once, tracking the
 * current section, and returns null both for an unreadable file and for one without a program
 * name. WriteNcm writes the two sections in the order ReadNcm expects.
 */
using ELVAZO.NetworkClient.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace ELVAZO.NetworkClient.Resources
{
    /// <summary>
    /// Liest und schreibt Bildschirmmaskendateien (.ncm): das Programm und die Maske, mit der der Client startet,
    /// und die Daten für die Felder der Maske.
    /// <code>
    /// [NCM]
    /// PGM=PGxxxxxxxx
    /// MASK=maske
    /// [DATA]
    /// feld=wert
    /// </code>
    /// </summary>
    public static class MaskFileProvider
    {
        private static readonly IElvazoClientLog logger = ElvazoClientLogger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private const string SECTION_NCM = "[NCM]";
        private const string SECTION_DATA = "[DATA]";
        private const string KEY_PROGRAM = "PGM";
        private const string KEY_MASK = "MASK";

        public static MaskFile ReadNcm(string path)
        {
            try
            {
                var ncm = new MaskFile();
                string section = "";
                foreach (string line in File.ReadAllLines(path))
                {
                    // A key needs at least one character before the first '='. The value is
                    // everything after that '=', so KUNDE=A=B stores A=B under KUNDE. Lines before
                    // any section or without '=' are ignored.
                    int pos = line.IndexOf('=');
                    if (line.StartsWith("["))
                    {
                        // Section names are trimmed and upper-cased, so [data] works as well. The
                        // keys below, however, are compared exactly, case included.
                        section = line.Trim().ToUpperInvariant();
                    }
                    else if (pos > 0 && section == SECTION_NCM && line.Substring(0, pos) == KEY_PROGRAM)
                    {
                        ncm.ProgramName = line.Substring(pos + 1);
                    }
                    else if (pos > 0 && section == SECTION_NCM && line.Substring(0, pos) == KEY_MASK)
                    {
                        ncm.MaskName = line.Substring(pos + 1);
                    }
                    else if (pos > 0 && section == SECTION_DATA)
                    {
                        ncm.FieldData.Add(line.Substring(0, pos), line.Substring(pos + 1));
                    }
                }
                return !string.IsNullOrEmpty(ncm.ProgramName) ? ncm : null;
            }
            catch (Exception exc)
            {
                // Any exception, for example a missing file, is only logged at debug level, and
                // the caller sees null.
                logger.DebugException(exc, "Fehler beim Lesen der Bildschirmmaskendatei " + path);
                return null;
            }
        }

        public static void WriteNcm(MaskFile ncm, string path)
        {
            var lines = new List<string>();
            lines.Add(SECTION_NCM);
            // A null program name writes "PGM=", and such a file reads back as null.
            lines.Add(KEY_PROGRAM + "=" + ncm.ProgramName);
            lines.Add(KEY_MASK + "=" + ncm.MaskName);
            lines.Add(SECTION_DATA);
            foreach (var field in ncm.FieldData)
            {
                lines.Add(field.Key + "=" + field.Value);
            }
            // Write errors are not caught here and reach the caller.
            File.WriteAllLines(path, lines);
        }
    }
}
