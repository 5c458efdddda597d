/*
 * Reads an XLSX workbook through the newest ACE OLE DB provider, treating each worksheet whose
 * name matches a layout section as that section's records. With HDR=YES the first sheet row
 * supplies the column names, and IMEX=1 reads mixed columns as text. For a header section, a row
 * whose first cell is P is a position row. The first such row lists the position field names,
 * later ones become subrecords of the latest header row, and every other row is a header record.
 * Failures after the provider check are rethrown as NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class XlsSourceFileReader : ISourceFileReader
  {
    public Dictionary<string, SourceContent> ParseFile(string sourceFileName, ElvazoPlusLayoutConfiguration configuration)
    {
      var sourceContentCollection = new Dictionary<string, SourceContent>();

      var oleDBAceProvider = ElvazoPlusFileConverter.FindOleDBAceProvider();
      if (string.IsNullOrEmpty(oleDBAceProvider))
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Es ist kein Daten-Provider für Zugriff auf die Excel-Datei '{0}' installiert!", sourceFileName));
      }

      try
      {
        var connectionString = string.Format(CultureInfo.InvariantCulture,
          "Provider={0}; Data Source={1}; Extended Properties=\"Excel 12.0; HDR=YES; IMEX=1;\"",
          oleDBAceProvider,
          sourceFileName);

        using (var dbConnection = new OleDbConnection(connectionString))
        {
          dbConnection.Open();

          var tables = dbConnection.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
          foreach (DataRow table in tables.Rows)
          {
            var tableName = table["TABLE_NAME"].ToString();

            // Den Tabellennamen als ELVAZO Satzart interpretieren
            var headerSection = configuration.LoadSection(tableName.Replace("$", ""), ElvazoPlusLayoutRecordType.Header);
            if (headerSection != null)
            {
              var command = dbConnection.CreateCommand();
              command.CommandText = "SELECT * FROM [" + headerSection.Name + "$]";
              var dataReader = command.ExecuteReader();
              if (dataReader != null && !dataReader.IsClosed)
              {
                // State kept across rows: the latest header record, plus the position layout and
                // field names taken from the first P row.
                SourceRecord sourceRecord = null;
                ElvazoPlusLayoutSection positionLayoutSection = null;
                string[] positionFieldNames = null;
                while (dataReader.Read())
                {
                  // Only header sections distinguish P rows; for a general section every row,
                  // including one starting with P, is a record.
                  if (headerSection.RecordType == ElvazoPlusLayoutRecordType.Header && !dataReader.IsDBNull(0) && dataReader.GetString(0).Equals("P"))
                  {
                    // Das ist ein Positionsdatensatz
                    if (positionLayoutSection != null)
                    {
                      var positionRecord = new SourceRecord(positionLayoutSection.Name);
                      positionRecord.Type = positionLayoutSection.RecordType;
                      for (int i = 0; i < dataReader.FieldCount; i++)
                      {
                        // Values are paired with names by column index, and names the position
                        // section does not define are skipped.
                        if (positionFieldNames != null && i < positionFieldNames.Length)
                        {
                          var fieldName = positionFieldNames[i];
                          if (positionLayoutSection.ContainsField(fieldName))
                          {
                            if (!dataReader.IsDBNull(i))
                            {
                              positionRecord.AddField(fieldName, dataReader.GetValue(i).ToString());
                            }
                          }
                        }
                      }
                      // Fields are then also looked up by the sheet's own column names.
                      SourceRecord.AddFieldsToRecord(dataReader, positionLayoutSection, positionRecord);
                      // A P row before any header row has no parent and is dropped.
                      if (sourceRecord != null)
                      {
                        sourceRecord.SubRecords.Add(positionRecord);
                      }
                    }
                    else
                    {
                      positionLayoutSection = configuration.LoadSection(headerSection.Name, ElvazoPlusLayoutRecordType.Position);

                      var tempFieldNames = new List<string>();
                      for (int i = 0; i < dataReader.FieldCount; i++)
                      {
                        if (!dataReader.IsDBNull(i))
                        {
                          tempFieldNames.Add(dataReader.GetString(i));
                        }
                        else
                        {
                          // An empty cell keeps its place, so later names stay in their columns.
                          tempFieldNames.Add(string.Empty);
                        }
                      }
                      positionFieldNames = tempFieldNames.ToArray();
                    }
                  }
                  else
                  {
                    sourceRecord = new SourceRecord(headerSection.Name);
                    sourceRecord.Type = headerSection.RecordType;
                    if (!sourceContentCollection.ContainsKey(sourceRecord.Name))
                    {
                      sourceContentCollection.Add(sourceRecord.Name, new SourceContent(sourceRecord.Name));
                    }
                    sourceContentCollection[sourceRecord.Name].AddRecord(sourceRecord);

                    // Header fields are matched by the sheet's column names from the first row.
                    SourceRecord.AddFieldsToRecord(dataReader, headerSection, sourceRecord);
                  }
                }

                if (!dataReader.IsClosed)
                {
                  dataReader.Close();
                }
              }
            }
          }

          dbConnection.Close();
        }
      }
      catch (Exception ex)
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Import-Datei '{0}' kann nicht gelesen werden.", sourceFileName), ex);
      }

      return sourceContentCollection;
    }
  }
}
