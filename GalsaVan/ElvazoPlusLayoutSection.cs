/*
 * A named layout for one record type: its line length, its fields and the blank template each
 * output line starts from.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class ElvazoPlusLayoutSection
  {
    public string Name { get; set; }

    public ElvazoPlusLayoutRecordType RecordType { get; set; }

    public int RecordLength { get; set; }

    public List<ElvazoPlusLayoutField> Fields { get; set; }

    public ElvazoPlusLayoutSection()
    {
      Fields = new List<ElvazoPlusLayoutField>();
      // Sections count as General until a Dfilerec_K or Dfilerec_P line sets their type.
      RecordType = ElvazoPlusLayoutRecordType.General;
    }

    public bool ContainsField(string fieldName)
    {
      foreach (var field in Fields)
      {
        if (field.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
        {
          return true;
        }
      }

      return false;
    }

    public ElvazoPlusLayoutField Field(string fieldName)
    {
      foreach (var field in Fields)
      {
        if (field.Name.Equals(fieldName, StringComparison.OrdinalIgnoreCase))
        {
          return field;
        }
      }

      return null;
    }

    public string BaseContent()
    {
      // Header lines start with K and position lines with P, filled with blanks to RecordLength;
      // for example, RecordLength 5 gives K followed by four blanks.
      switch (RecordType)
      {
        case ElvazoPlusLayoutRecordType.Header:
          return "K" + new string(' ', RecordLength - 1);
        case ElvazoPlusLayoutRecordType.Position:
          return "P" + new string(' ', RecordLength - 1);
        default:
          return new string(' ', RecordLength);
      }
    }

    public override string ToString()
    {
      // General sections print their bare name, while others append _ and the type.
      return string.Format(CultureInfo.CurrentUICulture, "{0}{1}, {2} Felder", Name, RecordType == ElvazoPlusLayoutRecordType.General ? "" : "_" + RecordType, Fields.Count);
    }
  }
}
