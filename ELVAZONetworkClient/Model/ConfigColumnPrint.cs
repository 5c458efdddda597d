/*
 * Holds a column index, name and Hidden flag, serialized under default element names.
 */
using System;
using System.Xml.Serialization;

namespace ELVAZO.NetworkClient.Model
{
    [Serializable]
    public class ConfigColumnPrint
    {
        public int Index { get; set; }
        public string Name { get; set; }
        public bool Hidden { get; set; }
    }
}
