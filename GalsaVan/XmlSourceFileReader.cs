/*
 * Loads an XML import file and turns each child of the GalsaVan root into a SourceRecord for the
 * header or general section of the same name, grouping the records by name. Only child elements
 * that the section defines become fields. POS children become position subrecords whose fields are
 * checked against the position section of the same name. Elements that match no section are logged
 * and skipped.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using log4net;

namespace ELVAZO.NetworkClient.GalsaVan
{
  class XmlSourceFileReader : ISourceFileReader
  {
    private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    /// <summary>
    /// Expects a root element GalsaVan, with one child per record named after its section and field
    /// elements inside. POS children become position records.
    /// </summary>
    public Dictionary<string, SourceContent> ParseFile(string sourceFileName, ElvazoPlusLayoutConfiguration configuration)
    {
      var sourceContentCollection = new Dictionary<string, SourceContent>();

      var xmlDocument = new XmlDocument();
      try {
        xmlDocument.Load(sourceFileName);
      }
      catch (Exception ex)
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Import-Datei '{0}' kann nicht geladen werden.", sourceFileName), ex);
      }

      // An empty document makes DocumentElement null, which throws NullReferenceException here
      // instead of NotSupportedException.
      if (xmlDocument.DocumentElement.Name != "GalsaVan")
      {
        throw new NotSupportedException(string.Format(CultureInfo.CurrentUICulture, "Die Import-Datei '{0}' beginnt nicht mit dem Element 'GalsaVan').", sourceFileName));
      }

      // ChildNodes also returns text and comment nodes. Their names normally match no section, so
      // they end up in the logging branch.
      foreach (XmlNode node in xmlDocument.DocumentElement.ChildNodes)
      {
        var layoutSection = configuration.LoadSection(node.Name, ElvazoPlusLayoutRecordType.Header);
        if (layoutSection != null)
        {
          // LoadSection matches without regard to case, but the record keeps the element name as
          // written. Two spellings of one name therefore give two entries and two output files.
          var record = new SourceRecord(node.Name);
          record.Type = layoutSection.RecordType;
          if (!sourceContentCollection.ContainsKey(record.Name))
          {
            sourceContentCollection.Add(record.Name, new SourceContent(record.Name));
          }
          sourceContentCollection[record.Name].AddRecord(record);

          foreach (XmlNode childNode in node.ChildNodes)
          {
            if (childNode.Name.Equals("POS", StringComparison.OrdinalIgnoreCase))
            {
              var positionSection = configuration.LoadSection(node.Name, ElvazoPlusLayoutRecordType.Position);
              // The child keeps the header's name, so WriteFile's lookup with type Position finds
              // that name's position layout.
              var childRecord = new SourceRecord(record.Name);
              // A record with any POS child is marked Header even if its section is General.
              record.Type = ElvazoPlusLayoutRecordType.Header;
              childRecord.Type = ElvazoPlusLayoutRecordType.Position;
              // The subrecord is attached before its fields are filled, so a POS element without
              // known fields still yields an empty position line.
              record.AddSubrecord(childRecord);

              foreach (XmlNode fieldNode in childNode.ChildNodes)
              {
                // If the section has no position layout, positionSection is null and the POS fields
                // are skipped.
                if (positionSection != null && positionSection.ContainsField(fieldNode.Name))
                {
                  childRecord.AddField(fieldNode.Name, fieldNode.InnerText);
                }
              }
            }
            else
            {
              // Unknown field elements are dropped without a log entry. A repeated element is
              // added once for each occurrence.
              if (layoutSection.ContainsField(childNode.Name))
              {
                record.AddField(childNode.Name, childNode.InnerText);
              }
            }
          }
        }
        else
        {
          // This is logged only at debug level, so with other log levels an unmatched element
          // disappears silently.
          logger.DebugFormat("Sektion '{0}' in der XML-Datei '{1}' ist keine gültige Satzart.", node.Name, sourceFileName);
        }
      }

      return sourceContentCollection;
    }
  }
}
