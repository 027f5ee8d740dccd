/*
 * Holds the three attributes of a mults XML element, bound by name through XmlSerializer.
 */
using System.Xml.Serialization;


namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "mults")]
    public class Mults {

        /// <summary>
        /// Kept as raw text, while the other two attributes are parsed as numbers.
        /// </summary>
        [XmlAttribute (AttributeName = "multcraft")]
        public string Multcraft { get; set; }

        [XmlAttribute (AttributeName = "multcraftqueue")]
        public int Multcraftqueue { get; set; }

        [XmlAttribute (AttributeName = "divcraft")]
        public float Divcraft { get; set; }
    }
}
