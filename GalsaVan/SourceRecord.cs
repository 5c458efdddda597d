/*
 * Carries the values read from an import file. A SourceRecord has a name, a record type, its
 * fields as name-value pairs and optional subrecords. The readers fill these records and
 * ElvazoPlusFileConverter writes them out.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class SourceField
  {
    public string Name { get; set; }

    public string Value { get; set; }

    public SourceField(string name, string value)
    {
      Name = name;
      Value = value;
    }

    public override string ToString()
    {
      return string.Format(System.Globalization.CultureInfo.CurrentUICulture, "Name: {0}, Value: {1}", Name, Value);
    }
  }

  class SourceRecord
  {
    public string Name { get; set; }

    public ElvazoPlusLayoutRecordType Type { get; set; }

    private List<SourceField> sourceFields = new List<SourceField>();

    private List<SourceRecord> subRecords = new List<SourceRecord>();

    public SourceRecord(string name)
    {
      // The name is upper-cased, so the ACCDB and XLSX readers group records under upper-case
      // keys.
      Name = name.ToUpperInvariant();
    }

    public List<SourceField> SourceFields
    {
      get { return this.sourceFields; }
    }

    public List<SourceRecord> SubRecords
    {
      get { return this.subRecords; }
    }

    public void AddField(string name, string value)
    {
      sourceFields.Add(new SourceField(name, value));
    }

    public void AddSubrecord(SourceRecord subRecord)
    {
      subRecords.Add(subRecord);
    }

    /// <summary>
    /// Copies each non-null column whose name the section defines, matching names
    /// case-insensitively. It returns the text of a column named Id whether or not the section
    /// defines it, or an empty string when there is none.
    /// </summary>
    public static string AddFieldsToRecord(OleDbDataReader dataReader, ElvazoPlusLayoutSection section, SourceRecord record)
    {
      var id = string.Empty;
      for (int i = 0; i < dataReader.FieldCount; i++)
      {
        var fieldName = dataReader.GetName(i);
        if (section.ContainsField(fieldName))
        {
          if (!dataReader.IsDBNull(i))
          {
            record.AddField(fieldName, dataReader[i].ToString());
          }
        }
        if (fieldName.Equals("Id", StringComparison.OrdinalIgnoreCase))
        {
          id = dataReader[i].ToString();
        }
      }

      return id;
    }
  }
}
