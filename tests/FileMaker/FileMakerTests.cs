using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using ClosedXML.Excel;
using ELVAZO.NetworkClient.FileMaker;
using Xunit;

namespace ELVAZO.Tests.FileMaker
{
    /// <summary>
    /// One host export (variable mode: every line ends with the delimiter, as DUCP sends it) written into each target format.
    /// </summary>
    public class FileMakerTests
    {
        private static readonly Encoding Ansi = Encoding.GetEncoding(1252);

        [Theory]
        [InlineData("CSV", "\"Kunde\";\"Nummer\";\"Betrag\"\n\"Müller AG\";123;1234.50\n\"Meier\";7;-12.00")]
        [InlineData("CSVC", "\"Kunde\",\"Nummer\",\"Betrag\"\n\"Müller AG\",123,1234.50\n\"Meier\",7,-12.00")]
        [InlineData("TXT", "Kunde       Nummer    Betrag\nMüller AG 00000123   1234.50\nMeier            7    -12.00")]
        [InlineData("PRN", "+----------+--------+----------+\n|Kunde     |  Nummer|    Betrag|\n+----------+--------+----------+\n|Müller AG |00000123|   1234.50|\n|Meier     |       7|    -12.00|\n+----------+--------+----------+")]
        [InlineData("DAT", "Müller AG 00000123   1234.50\nMeier            7    -12.00")]
        [InlineData("XML", "Kunde;Nummer;Betrag\nMüller AG;00000123;1234.50\nMeier;7;-12.00")]
        [InlineData("XLSX", "Kunde;Nummer;Betrag\nMüller AG;123;1234.5\nMeier;7;-12")]
        [InlineData("ACCDB", "F1_Kunde;F2_Nummer;F3_Betrag\nMüller AG;123;1234.5\nMeier;7;-12")]
        // a decimal comma in a comma-separated file is quoted
        [InlineData("CSVC", "\"Kunde\",\"Nummer\",\"Betrag\"\n\"Müller AG\",123,\"1234,50\"\n\"Meier\",7,\"-12,00\"", "de-DE")]
        public void ExportIsWrittenInEachFormat(string type, string expected, string culture = null)
        {
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = culture == null ? CultureInfo.InvariantCulture : new CultureInfo(culture);
            string folder = Path.Combine(Path.GetTempPath(), "filemaker-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string source = Path.Combine(folder, "export.txt");
            File.WriteAllText(source,
                "PCA\t1\t10\tA\tKunde\t11\t8\tS\tNummer\t19\t10\tP\tBetrag\t\r\n" +
                "PCD\tMüller AG\t00000123\t1234.50\t\r\n" +
                "PCD\tMeier\t7\t-12.00\t\r\n", Ansi);
            string target = Path.Combine(folder, "liste." + type.ToLowerInvariant());

            using (ITargetFile targetFile = TargetFileFactory.GetInstance(type))
            {
                targetFile.Init(target, "P1", "@C");
                FileConverter.ConvertFileVariable(source, targetFile);
            }
            Thread.CurrentThread.CurrentCulture = before;

            Assert.Equal(expected, ReadBack(type, target));
        }

        private static string ReadBack(string type, string target)
        {
            switch (type)
            {
                case "XML":
                    XElement list = XElement.Load(target);
                    return string.Join("\n", list.Elements().Select(row => string.Join(";", row.Elements().Select(x => x.Value))));
                case "XLSX":
                    using (var book = new XLWorkbook(target))
                    {
                        return string.Join("\n", book.Worksheet("P1_@C").RowsUsed().Select(row => string.Join(";", row.Cells(1, 3).Select(x => Convert.ToString(x.Value, CultureInfo.InvariantCulture)))));
                    }
                case "ACCDB":
                    // the Access stand-in writes an SQLite database: read back with Debian's sqlite3
                    var start = new ProcessStartInfo("sqlite3", "-header -separator \";\" \"" + target + "\" \"SELECT * FROM P1\"");
                    start.UseShellExecute = false;
                    start.RedirectStandardOutput = true;
                    start.StandardOutputEncoding = Encoding.UTF8;
                    using (Process sqlite = Process.Start(start))
                    {
                        return sqlite.StandardOutput.ReadToEnd().TrimEnd('\n');
                    }
                default:
                    return File.ReadAllText(target, Ansi).Replace("\r\n", "\n").TrimEnd('\n');
            }
        }
    }
}
