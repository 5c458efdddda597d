/*
 * Parses a semicolon-separated text file in code page 1252 that describes a single record type.
 * The first line names the section in its first column and the second line gives the header field
 * names. For a header layout, the third line gives the position field names. In later lines of a
 * header layout, a first column K starts a header record and P adds a position subrecord to the
 * latest one; in a general layout every later line is a record. Values are matched to names by
 * column index, and any failure is rethrown as NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using log4net;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class CsvSourceFileReader : ISourceFileReader
  {
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public Dictionary<string, SourceContent> ParseFile(string sourceFileName, ElvazoPlusLayoutConfiguration configuration)
    {
      var sourceContentCollection = new Dictionary<string, SourceContent>();

      SourceContent sourceContent = null;
      ElvazoPlusLayoutSection headerLayoutSection = null;
      string[] headerFieldNames = null;
      ElvazoPlusLayoutSection positionLayoutSection = null;
      string[] positionFieldNames = null;
      // Holds the latest header record; position lines are attached to it, and any position line
      // before the first K line is dropped.
      SourceRecord lastRecord = null;
      // Counts the leading definition lines consumed, stopping at 2 for a general layout and at 3
      // for a header layout; data lines do not change it.
      var lineCount = 0;

      try
      {
        using (var streamReader = new StreamReader(sourceFileName, Encoding.GetEncoding(1252)))
        {
          string currentLine;
          while ((currentLine = streamReader.ReadLine()) != null)
          {
            var splitRow = new List<string>();
            var field = new StringBuilder();
            var inDoubleQuoted = false;
            // Splits on ';' outside quotes. A doubled quote yields one literal quote, and any
            // other quote toggles quoted mode and is dropped. For example, a;"b;c";"x ""y""" gives
            // a, b;c and x "y".
            for (int i = 0; i < currentLine.Length; i++)
            {
              if (currentLine[i] == '"')
              {
                if (currentLine.Length > (i + 1) && currentLine[i + 1] == '"')
                {
                  field.Append('"');
                  i++;
                }
                else
                {
                  inDoubleQuoted = !inDoubleQuoted;
                }
              }
              else if (currentLine[i] == ';')
              {
                // A ';' inside quotes is kept as part of the value.
                if (!inDoubleQuoted)
                {
                  splitRow.Add(field.ToString());
                  field = new StringBuilder();
                }
                else
                {
                  field.Append(currentLine[i]);
                }
              }
              else
              {
                field.Append(currentLine[i]);
              }
            }
            // The last field is added after the loop, so splitRow has at least one entry and an
            // empty line yields one empty field.
            splitRow.Add(field.ToString());

            if (splitRow.Count > 0)
            {
              if (lineCount == 0)
              {
                // Das ist die Kopfzeile, diese soll die erste Spalte die Satzart enthalten
                // z.B. Kopfzeile für den Beleg-Kopfsatz
                headerLayoutSection = configuration.LoadSection(splitRow[0], ElvazoPlusLayoutRecordType.Header);
                if (headerLayoutSection == null)
                {
                  logger.DebugFormat("Sektion '{0}' in der CSV-Datei '{1}' ist keine gültige Satzart.", splitRow[0], sourceFileName);
                  // Stopping here leaves the dictionary empty, which ConvertFile reports as a file
                  // without processable data.
                  break;
                }

                sourceContent = new SourceContent(headerLayoutSection.Name);
                sourceContentCollection.Add(headerLayoutSection.Name, sourceContent);
                lineCount++;
              }
              else if (lineCount == 1)
              {
                // Feldnamen des Kopfsatzes
                headerFieldNames = splitRow.ToArray();
                lineCount++;
              }
              else if (lineCount == 2 && headerLayoutSection.RecordType == ElvazoPlusLayoutRecordType.Header)
              {
                // Feldnamen des Positionssatzes
                positionLayoutSection = configuration.LoadSection(headerLayoutSection.Name, ElvazoPlusLayoutRecordType.Position);
                if (positionLayoutSection == null)
                {
                  // The position section is looked up under the header section's name; the name
                  // logged here is the first column of the current line.
                  logger.DebugFormat("Sektion '{0}' in der CSV-Datei '{1}' ist keine gültige Satzart.", splitRow[0], sourceFileName);
                  break;
                }

                positionFieldNames = splitRow.ToArray();
                lineCount++;
              }
              else if ((headerLayoutSection.RecordType == ElvazoPlusLayoutRecordType.Header && splitRow[0] == "K") ||
                  headerLayoutSection.RecordType == ElvazoPlusLayoutRecordType.General)
              {
                // Das sind Datensätze der Kopfzeile
                lastRecord = new SourceRecord(headerLayoutSection.Name);
                lastRecord.Type = headerLayoutSection.RecordType;
                // The first column is stored too, under the first field name. Values beyond the
                // known names are ignored, and names without a layout field are skipped later by
                // the writer.
                for (int i = 0; i < splitRow.Count; i++)
                {
                  if (headerFieldNames != null && i < headerFieldNames.Length)
                  {
                    lastRecord.AddField(headerFieldNames[i], splitRow[i]);
                  }
                }
                if (sourceContent != null)
                {
                  sourceContent.AddRecord(lastRecord);
                }
              }
              else if (headerLayoutSection.RecordType == ElvazoPlusLayoutRecordType.Header && splitRow[0] == "P")
              {
                // Das sind Datensätze der Position
                var positionRecord = new SourceRecord(positionLayoutSection.Name);
                positionRecord.Type = positionLayoutSection.RecordType;
                for (int i = 0; i < splitRow.Count; i++)
                {
                  if (positionFieldNames != null && i < positionFieldNames.Length)
                  {
                    positionRecord.AddField(positionFieldNames[i], splitRow[i]);
                  }
                }
                if (lastRecord != null)
                {
                  lastRecord.SubRecords.Add(positionRecord);
                }
              }
              else
              {
                logger.DebugFormat("Zeile '{0}' in der CSV-Datei '{1}' ist ungültig.", currentLine, sourceFileName);
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Import-Datei '{0}' kann nicht geladen werden.", sourceFileName), ex);
      }

      return sourceContentCollection;
    }
  }
}
