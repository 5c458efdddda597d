using System.Xml.Serialization;

namespace ELVAZO.NetworkClient.Model
{
    /// <summary>
    /// Entry of the menu: a group or a program.
    /// </summary>
    [System.Serializable]
    public class MenufileEntry
    {
        public string Beschreibung { get; set; }

        public int IconNummer { get; set; }

        [XmlIgnore]
        public ResourceIcon Icon { get; set; }
    }
}
