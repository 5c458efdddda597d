/*
 * Converts one import file into fixed-width text files described by a layout definition.
 * ConvertFile parses the layout, picks a reader by file extension, and lets that reader build
 * SourceContent grouped by record name. It then hands the groups to WriteFile, which writes one
 * file per group. Each line starts as the section's blank template, and every known field is
 * shaped by FormatFieldText and then overlaid at its columns by AddFieldToRecord.
 * FindOleDBAceProvider is shared with the ACCDB and XLSX readers.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Text;

namespace ELVAZO.NetworkClient.GalsaVan
{
  public static class ElvazoPlusFileConverter
  {
    public static string[] ConvertFile(string[] elvazoPlusLayout, string sourceFileName, string targetDir, string system, DateTime creationDate)
    {
      var targetFiles = new List<string>();

      // Das Layout parsen
      var configuration = new ElvazoPlusLayoutConfiguration();
      if (!configuration.ParseConfiguration(elvazoPlusLayout))
      {
        throw new NotSupportedException("Die Konfigurationsdatei 'DIASPLUS.TXT' kann nicht gelesen werden oder enthält ungültige Daten.");
      }

      // Den Dateityp ermitteln
      var fileType = Path.GetExtension(sourceFileName).TrimStart('.').ToUpperInvariant();
      var fileLoader = ElvazoPlusLayoutConfiguration.CreateSourceFileLoader(fileType);
      if (fileLoader == null)
      {
        throw new NotSupportedException(
          string.Format(CultureInfo.CurrentUICulture, @"Der angegebene Dateityp '{0}' wird nicht unterstützt." + Environment.NewLine + @"Es werden nur die Dateiformate CSV, XLSX, ACCDB und XML unterstützt.", fileType));
      }

      var fileContent = fileLoader.ParseFile(sourceFileName, configuration);
      if (fileContent.Count == 0)
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Import-Datei '{0}' enthält keine verarbeitbaren Daten.", sourceFileName));
      }

      WriteFile(targetDir, configuration, fileContent, system, creationDate);
      // The returned names are the group names, which are also the bare file names written into
      // targetDir, not full paths.
      targetFiles.AddRange(fileContent.Keys);

      return targetFiles.ToArray();
    }

    private static void WriteFile(string targetFileDirectory, ElvazoPlusLayoutConfiguration configuration, Dictionary<string, SourceContent> fileContent, string system, DateTime creationDate)
    {
      foreach (var content in fileContent.Values)
      {
        string targetFilePath = Path.Combine(targetFileDirectory, content.Name);
        using (var streamWriter = new StreamWriter(targetFilePath, false, Encoding.GetEncoding(1252)))
        {
          ElvazoPlusLayoutSection layoutSection = null;
          var lastSectionName = string.Empty;
          foreach (var record in content.Records)
          {
            // A header line is written before the first record and again whenever the record name
            // changes. It holds the section name, a fixed label and the system, padded by
            // PadExactRight to 10, 20 and 20 columns, followed by the creation time as 14 digits.
            if (!record.Name.Equals(lastSectionName))
            {
              layoutSection = configuration.LoadSection(record.Name, record.Type);
              if (layoutSection != null)
              {
                streamWriter.WriteLine(
                  layoutSection.Name.PadExactRight(10) +
                  @"ELVAZO-iS Datenimport".PadExactRight(20) +
                  system.PadExactRight(20) +
                  creationDate.ToString("yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo));
                lastSectionName = layoutSection.Name;
              }
            }

            var text = layoutSection.BaseContent();
            if (record.SubRecords.Count > 0)
            {
              text = layoutSection.BaseContent();
            }

            foreach (var sourceField in record.SourceFields)
            {
              var layoutField = layoutSection.Field(sourceField.Name);
              if (layoutField != null)
              {
                text = AddFieldToRecord(text, sourceField, layoutField);
              }
            }

            streamWriter.WriteLine(text.TrimEnd());

            // Subrecords follow their parent line directly, each laid out by its own section; a
            // subrecord without a matching section is left out.
            foreach (var subrecord in record.SubRecords)
            {
              var layoutSubSection = configuration.LoadSection(subrecord.Name, subrecord.Type);
              if (layoutSubSection != null)
              {
                var childText = layoutSubSection.BaseContent();
                foreach (var sourceField in subrecord.SourceFields)
                {
                  var layoutField = layoutSubSection.Field(sourceField.Name);
                  if (layoutField != null)
                  {
                    childText = AddFieldToRecord(childText, sourceField, layoutField);
                  }
                }
                streamWriter.WriteLine(childText.TrimEnd());
              }
            }
          }
        }
      }
    }

    private static string AddFieldToRecord(string originalString, SourceField sourceField, ElvazoPlusLayoutField layoutField)
    {
      var textToInsert = FormatFieldText(sourceField.Value, layoutField);
      // Start is 1-based and End is inclusive. For Start 5 and End 8, the first four characters
      // are kept, the value takes indices 4 to 7, and the rest resumes at index 8. The line keeps
      // its length only when the inserted text is exactly Length characters.
      var firstpart = originalString.Substring(0, layoutField.Start - 1);
      var secondpart = originalString.Substring(layoutField.End);
      return firstpart + textToInsert + secondpart;
    }

    private static string FormatFieldText(string fieldText, ElvazoPlusLayoutField layoutField)
    {
      try
      {
        // Blanks of the field's length are the result whenever no branch assigns a value, for
        // example for an empty or unparsable date or an empty number.
        var formattedText = new string(' ', layoutField.Length);
        switch (layoutField.Type)
        {
          case ElvazoPlusLayoutFieldType.Date:
            var numericDate = 0;
            // An eight-digit integer is taken as already formatted. Other text is parsed as a date
            // in the current culture and written as yyyyMMdd.
            if (int.TryParse(fieldText, out numericDate) && fieldText.Trim().Length == 8)
            {
              formattedText = fieldText;
            }
            else
            {
              var datetime = DateTime.MinValue;
              if (DateTime.TryParse(fieldText, out datetime))
              {
                formattedText = datetime.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo);
              }
              else if (fieldText.Trim() == "^")
              {
                formattedText = fieldText.PadExactRight(layoutField.Length);
              }
            }
            break;
          case ElvazoPlusLayoutFieldType.Numeric:
            // A ^ marker is kept as it is, padded to the field width, in both date and numeric
            // fields.
            if (fieldText.Trim() == "^")
            {
              formattedText = fieldText.PadExactRight(layoutField.Length);
            }
            else if (!string.IsNullOrWhiteSpace(fieldText))
            {
              // Numbers are parsed with the invariant culture, so the decimal separator is a
              // point. They are then formatted by ToDDXPField with the layout's decimals and
              // length.
              formattedText = Convert.ToDecimal(fieldText, CultureInfo.InvariantCulture).ToDDXPField(layoutField.Decimals, layoutField.Length);
            }
            break;
          case ElvazoPlusLayoutFieldType.Alpha:
            formattedText = fieldText.PadExactRight(layoutField.Length);
            break;
        }

        return formattedText;
      }
      catch (Exception ex)
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Fehler beim Formatieren von Feld {0}. Wert: '{1}'", layoutField, fieldText), ex);
      }
    }

    public static string FindOleDBAceProvider()
    {
      var latestVersion = 0M;
      string providerName = string.Empty;

      // Lists the installed OLE DB providers, with each provider's name in column 0. The
      // highest-numbered ACE provider wins, and an empty string means none was found.
      OleDbDataReader oledbDataReader = OleDbEnumerator.GetRootEnumerator();
      while (oledbDataReader.Read())
      {
        string name = oledbDataReader[0] as string;
        if (!string.IsNullOrEmpty(name))
        {
          if (name.StartsWith("Microsoft.ACE.OLEDB", StringComparison.OrdinalIgnoreCase))
          {
            var versionNumber = 0M;
            // Index 20 skips the 19-character prefix and the dot after it, so for
            // Microsoft.ACE.OLEDB.16.0 the text 16.0 is compared as a number.
            if (decimal.TryParse(name.Substring(20), out versionNumber))
            {
              if (versionNumber > latestVersion)
              {
                latestVersion = versionNumber;
                providerName = name;
              }
            }
          }
        }
      }
      oledbDataReader.Close();

      return providerName;
    }

  }
}
