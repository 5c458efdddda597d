/*
 * Reads an Access database through the newest installed ACE OLE DB provider and turns each table
 * whose name matches a layout section into SourceRecords grouped by section name. For a header
 * section, the rows come from the table NAME_K. For each of those rows that has an Id, the rows of
 * NAME_P whose ID_K equals that Id are attached as subrecords. SourceRecord.AddFieldsToRecord
 * copies the columns the section defines and hands back the Id used for that lookup. Every failure
 * after the provider check is rethrown as NotSupportedException naming the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class AccdbSourceFileReader : ISourceFileReader
  {
    public Dictionary<string, SourceContent> ParseFile(string sourceFileName, ElvazoPlusLayoutConfiguration configuration)
    {
      var sourceContentCollection = new Dictionary<string, SourceContent>();

      var oleDBAceProvider = ElvazoPlusFileConverter.FindOleDBAceProvider();
      // This check runs before the try block, so its message reaches the caller unwrapped, while
      // all later errors get the generic read message.
      if (string.IsNullOrEmpty(oleDBAceProvider))
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Es ist kein Daten-Provider für Zugriff auf die Access-Datenbank '{0}' installiert!", sourceFileName));
      }

      try
      {
        var connectionString = string.Format(CultureInfo.InvariantCulture,
          "Provider={0}; Data Source={1};",
          oleDBAceProvider,
          sourceFileName);

        using (var dbConnection = new OleDbConnection(connectionString))
        {
          dbConnection.Open();

          var tables = dbConnection.GetSchema("Tables");
          if (tables != null)
          {
            foreach (DataRow table in tables.Rows)
            {
              var tableName = table["TABLE_NAME"].ToString();
              // A _K suffix is stripped so that table ABC_K is looked up as section ABC. A table
              // ABC_P keeps its name and is skipped unless a section carries exactly that name.
              if (tableName.EndsWith("_K", StringComparison.OrdinalIgnoreCase))
              {
                tableName = tableName.Substring(0, tableName.Length - 2);
              }

              // Den Tabellennamen als ELVAZO Satzart interpretieren
              var headerSection = configuration.LoadSection(tableName, ElvazoPlusLayoutRecordType.Header);
              if (headerSection != null)
              {
                if (headerSection.RecordType != ElvazoPlusLayoutRecordType.Position)
                {
                  ElvazoPlusLayoutSection positionSection = null;
                  if (headerSection.RecordType == ElvazoPlusLayoutRecordType.Header)
                  {
                    // Positionssatz ermitteln
                    positionSection = configuration.LoadSection(headerSection.Name, ElvazoPlusLayoutRecordType.Position);
                    if (positionSection == null)
                    {
                      throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Für Satzart '{0}' ist kein Positionssatz definiert!", headerSection.Name));
                    }
                    // The suffix is put back, or added, because header rows are always read from
                    // the _K table; for example, section ABC reads ABC_K.
                    tableName += "_K";
                  }

                  var command = dbConnection.CreateCommand();
                  // Closing brackets are doubled so the name stays inside the bracket quotes.
                  command.CommandText = "SELECT * FROM [" + tableName.Replace("]", "]]") + "]";
                  var dataReader = command.ExecuteReader();

                  while (dataReader.Read())
                  {
                    var record = new SourceRecord(headerSection.Name);
                    record.Type = headerSection.RecordType;
                    // Records are grouped by their upper-cased name, so all rows of one section
                    // land in one SourceContent and later become one output file.
                    if (!sourceContentCollection.ContainsKey(record.Name))
                    {
                      sourceContentCollection.Add(record.Name, new SourceContent(record.Name));
                    }
                    sourceContentCollection[record.Name].AddRecord(record);

                    var id = SourceRecord.AddFieldsToRecord(dataReader, headerSection, record);

                    // Falls der _K Satz, dann werden hiermit die GK-Einträge aufgesucht und dem _K angehangen
                    if (headerSection.RecordType == ElvazoPlusLayoutRecordType.Header && !string.IsNullOrEmpty(id))
                    {
                      var gkCommand = dbConnection.CreateCommand();
                      // Positions come from NAME_P, where ID_K holds the Id of the owning header
                      // row. The Id is passed as a parameter rather than spliced into the query
                      // text.
                      gkCommand.CommandText = "SELECT * FROM [" + (positionSection.Name + "_P").Replace("]", "]]") + "] WHERE ID_K=@id";
                      gkCommand.Parameters.Add("@id", OleDbType.VarChar).Value = id;
                      var gkDataReader = gkCommand.ExecuteReader();
                      while (gkDataReader.Read())
                      {
                        var subrecord = new SourceRecord(positionSection.Name);
                        subrecord.Type = positionSection.RecordType;
                        SourceRecord.AddFieldsToRecord(gkDataReader, positionSection, subrecord);
                        record.AddSubrecord(subrecord);
                      }
                      gkDataReader.Close();
                    }
                  }

                  if (!dataReader.IsClosed)
                  {
                    dataReader.Close();
                  }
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
