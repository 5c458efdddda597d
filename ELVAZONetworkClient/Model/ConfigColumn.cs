/*
 * One column's index, name and width; XmlSerializer maps them to elements i, n and w.
 */
using System;
using System.Xml.Serialization;

namespace ELVAZO.NetworkClient.Model
{
    [Serializable]
    public class ConfigColumn
    {
        [XmlElement("i")]
        public int Index { get; set; }
        [XmlElement("n")]
        public string Name { get; set; }
        [XmlElement("w")]
        public float Width { get; set; }
    }
}
