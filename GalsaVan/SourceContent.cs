/*
 * Holds a name fixed at construction and an ordered list of SourceRecord items, which callers
 * append through AddRecord or reach directly through Records.
 */
using ELVAZO.NetworkClient;
using ELVAZO.NetworkClient.GalsaVan;
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.GalsaVan
{
    class SourceContent
    {
        #region Fields

        string name = string.Empty;
        List<SourceRecord> records = new List<SourceRecord>();

        #endregion

        #region Constructor

        public SourceContent( string name )
        {
            // Any value passed, including null, replaces the empty default.
            this.name = name;
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return name; }
        }

        public List<SourceRecord> Records
        {
            // Returns the live list, so callers' changes alter this object's records.
            get { return records; }
        }

        #endregion

        #region Methods

        public void AddRecord( SourceRecord record )
        {
            // There is no duplicate check, and records keep insertion order.
            records.Add( record );
        }

        #endregion

    }
}
