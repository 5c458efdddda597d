/*
 * Holds the layout sections read from a fixed-column text definition and answers lookups by name
 * and record type. ParseConfiguration must run first; LoadSection then returns the first matching
 * section. CreateSourceFileLoader maps an upper-case file extension to a reader.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class ElvazoPlusLayoutConfiguration
  {
    private List<ElvazoPlusLayoutSection> sections = new List<ElvazoPlusLayoutSection>();

    public bool ParseConfiguration(string[] elvazoPlusLayoutDefinition)
    {
      ElvazoPlusLayoutSection currentSection = null;
      foreach (var line in elvazoPlusLayoutDefinition)
      {
        if (string.IsNullOrEmpty(line) || line[0] == '*') continue;

        if (line.StartsWith("[", StringComparison.OrdinalIgnoreCase))
        {
          currentSection = new ElvazoPlusLayoutSection();
          // A line such as [ABC] opens section ABC, and the record and field lines that follow
          // belong to it.
          currentSection.Name = line.Substring(1, line.IndexOf(']') - 1);
          sections.Add(currentSection);
        }
        else if (line.StartsWith("Dfilerec", StringComparison.OrdinalIgnoreCase) && currentSection != null)
        {
          // Falls noch nicht geschehen Satzart erfassen
          if (line.StartsWith("Dfilerec_", StringComparison.OrdinalIgnoreCase) && currentSection != null)
          {
            // Falls bereits ein Satz angelegt und mehr als ein Datei_rec Record vorhanden ist,
            // dann neue Section anlegen
            if (currentSection.RecordType == ElvazoPlusLayoutRecordType.Header)
            {
              var newSection = new ElvazoPlusLayoutSection();
              newSection.Name = currentSection.Name;
              newSection.RecordLength = currentSection.RecordLength;
              currentSection = newSection;
              sections.Add(currentSection);
            }
            // Character 9 is the letter after Dfilerec_; any other letter keeps the current type.
            if (line.Substring(9, 1).Equals("K"))
            {
              currentSection.RecordType = ElvazoPlusLayoutRecordType.Header;
            }
            else if (line.Substring(9, 1).Equals("P"))
            {
              currentSection.RecordType = ElvazoPlusLayoutRecordType.Position;
            }
          }

          // Zeilenlänge erfassen
          currentSection.RecordLength = Convert.ToInt32(line.Substring(30, 4).Trim(), CultureInfo.InvariantCulture);
        }
        else if (line.StartsWith("D ", StringComparison.OrdinalIgnoreCase) && currentSection != null)
        {
          // Ein Feld wird erfasst
          var layoutField = new ElvazoPlusLayoutField();
          // Field lines use fixed columns: the name in 2 to 11, the start in 23 to 26, the end in
          // 30 to 33 and the type letter at 36. D means date, a digit means numeric with that many
          // decimals, and anything else means alpha.
          layoutField.Name = line.Substring(2, 10).Trim();
          layoutField.Start = Convert.ToInt32(line.Substring(23, 4).Trim(), CultureInfo.InvariantCulture);
          layoutField.End = Convert.ToInt32(line.Substring(30, 4).Trim(), CultureInfo.InvariantCulture);
          var type = line[36];
          var decimals = 0;
          if (type == 'D')
          {
            layoutField.Type = ElvazoPlusLayoutFieldType.Date;
          }
          else if (int.TryParse(type.ToString(), out decimals))
          {
            layoutField.Type = ElvazoPlusLayoutFieldType.Numeric;
            layoutField.Decimals = decimals;
          }
          else
          {
            layoutField.Type = ElvazoPlusLayoutFieldType.Alpha;
          }

          currentSection.Fields.Add(layoutField);
        }
      }

      return this.sections.Count > 0;
    }

    public static ISourceFileReader CreateSourceFileLoader(string fileType)
    {
      switch (fileType)
      {
        case "ACCDB":
          return new AccdbSourceFileReader();
        case "CSV":
          return new CsvSourceFileReader();
        case "XLSX":
          return new XlsSourceFileReader();
        case "XML":
          return new XmlSourceFileReader();
        default:
          return null;
      }
    }

    public ElvazoPlusLayoutSection LoadSection(string sectionName, ElvazoPlusLayoutRecordType recordType)
    {
      foreach (var section in sections)
      {
        if (section.Name.Equals(sectionName, StringComparison.OrdinalIgnoreCase))
        {
          // A General section answers a request for any record type.
          if (section.RecordType == recordType || section.RecordType == ElvazoPlusLayoutRecordType.General)
          {
            return section;
          }
        }
      }
      return null;
    }
  }
}
