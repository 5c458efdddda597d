using System;
using System.Collections.Generic;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Content of an .ncm file: a screen (program and mask) to open with field values.
    /// </summary>
    [Serializable]
    public class MaskFile
    {
        public string ProgramName { get; set; }

        public string MaskName { get; set; }

        /// <summary>
        /// Field name and value.
        /// </summary>
        public Dictionary<string, string> FieldData { get; private set; }

        public MaskFile()
        {
            this.ProgramName = string.Empty;
            this.MaskName = string.Empty;
            this.FieldData = new Dictionary<string, string>();
        }
    }
}
