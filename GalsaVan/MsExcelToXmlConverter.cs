/*
 * Reads one worksheet through the installed ACE OLE DB provider and writes its rows to an XML file
 * next to the workbook, using an XML configuration to choose the sheet, the record element and the
 * column-to-element mapping. The configuration is loaded first, then the provider is found, then
 * the target document and its root are built in memory. Column letters are assigned to the
 * reader's ordinals and checked before any row is read. Each row then becomes one record element,
 * and the file is written only after the whole sheet has been read without error.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Xml;

namespace ELVAZO.NetworkClient.GalsaVan
{
  public static class MsExcelToXmlConverter
  {
    /// <summary>
    /// Writes the rows of one sheet (row 1 holds the titles) as XML beside the workbook, with the
    /// extension .xml. The configuration names the sheet, the record element and which column goes
    /// into which element:
    /// &lt;MsExcelToXml Sheet="Artikel" Record="ARTIKEL"&gt;&lt;Column Letter="A" Element="NUMMER" /&gt;&lt;/MsExcelToXml&gt;
    /// gives &lt;GalsaVan System="..." Datum="yyyyMMddHHmmss"&gt;&lt;ARTIKEL&gt;&lt;NUMMER&gt;...&lt;/NUMMER&gt;&lt;/ARTIKEL&gt;...&lt;/GalsaVan&gt;.
    /// Empty cells give no element.
    /// </summary>
    public static void ConvertFile(string msExcelPath, string configFilePath, string system, DateTime creationDate)
    {
      var config = new XmlDocument();
      try
      {
        config.Load(configFilePath);
      }
      catch (Exception ex)
      {
        // Any load failure, such as a missing file or malformed XML, is reported under the
        // configuration path with the cause kept as inner exception.
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Konfigurationsdatei '{0}' kann nicht geladen werden.", configFilePath), ex);
      }
      var sheetName = config.DocumentElement.GetAttribute("Sheet");
      var columnNodes = config.DocumentElement.SelectNodes("Column");

      var oleDBAceProvider = ElvazoPlusFileConverter.FindOleDBAceProvider();
      if (string.IsNullOrEmpty(oleDBAceProvider))
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Es ist kein Daten-Provider für Zugriff auf die Excel-Datei '{0}' installiert!", msExcelPath));
      }

      var target = new XmlDocument();
      target.AppendChild(target.CreateXmlDeclaration("1.0", "utf-8", null));
      var root = (XmlElement)target.AppendChild(target.CreateElement("GalsaVan"));
      root.SetAttribute("System", system);
      root.SetAttribute("Datum", creationDate.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo));
      try
      {
        var connectionString = string.Format(CultureInfo.InvariantCulture,
          "Provider={0}; Data Source={1}; Extended Properties=\"Excel 12.0; HDR=YES; IMEX=1;\"",
          oleDBAceProvider,
          msExcelPath);

        using (var dbConnection = new OleDbConnection(connectionString))
        {
          dbConnection.Open();

          var command = dbConnection.CreateCommand();
          // OLE DB addresses a worksheet as "name$". Doubling ']' keeps a sheet name inside the
          // brackets.
          command.CommandText = "SELECT * FROM [" + sheetName.Replace("]", "]]") + "$]";
          var dataReader = command.ExecuteReader();

          // Die Spaltenbuchstaben den Spalten der Tabelle zuordnen
          var columns = new Dictionary<string, int>();
          // Letters follow the reader's column ordinals. Example: ordinal 27 gives index 28, which
          // gives "AB".
          for (int i = 0; i < dataReader.FieldCount; i++)
          {
            columns.Add(ColumnIndexToColumnLetter(i + 1), i);
          }
          // Every configured letter is checked before any row is read, so a wrong letter stops the
          // run before any output exists. Lower-case letters are accepted through
          // ToUpperInvariant.
          foreach (XmlElement column in columnNodes)
          {
            if (!columns.ContainsKey(column.GetAttribute("Letter").ToUpperInvariant()))
            {
              throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Spalte '{0}' ist im Tabellenblatt '{1}' der Excel-Datei '{2}' nicht vorhanden.", column.GetAttribute("Letter"), sheetName, msExcelPath));
            }
          }

          while (dataReader.Read())
          {
            // Each row gets its own record element under the root, even when all of its mapped
            // cells are empty.
            var record = root.AppendChild(target.CreateElement(config.DocumentElement.GetAttribute("Record")));
            foreach (XmlElement column in columnNodes)
            {
              var ordinal = columns[column.GetAttribute("Letter").ToUpperInvariant()];
              // DBNull cells are skipped, which is why an empty cell produces no element.
              if (!dataReader.IsDBNull(ordinal))
              {
                record.AppendChild(target.CreateElement(column.GetAttribute("Element"))).InnerText = dataReader.GetValue(ordinal).ToString();
              }
            }
          }
          dataReader.Close();

          dbConnection.Close();
        }
      }
      catch (NotSupportedException)
      {
        // The missing-column error is passed on unchanged instead of being rewrapped by the
        // general handler below.
        throw;
      }
      catch (Exception ex)
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Excel-Datei '{0}' kann nicht gelesen werden.", msExcelPath), ex);
      }

      // An existing .xml file with the same base name is overwritten. Nothing is saved when an
      // earlier step throws.
      target.Save(Path.ChangeExtension(msExcelPath, ".xml"));
    }

    /// <summary>
    /// 1-based: 1 gives A, 26 gives Z, 27 gives AA. Zero or less gives an empty string.
    /// </summary>
    private static string ColumnIndexToColumnLetter(int colIndex)
    {
      int div = colIndex;
      string colLetter = String.Empty;
      int mod = 0;

      while (div > 0)
      {
        // This is bijective base 26, with no digit for zero. Example: 52 gives mod 25 ('Z') and
        // div (52-25)/26 = 1. Then 1 gives mod 0 ('A') and div 0, so the result is "AZ".
        mod = (div - 1) % 26;
        colLetter = (char)(65 + mod) + colLetter;
        div = (div - mod) / 26;
      }
      return colLetter;
    }
  }
}
