/*
 * Holds the multiplier values read from the attributes of the mults element: a craft multiplier
 * kept as raw text, an integer queue multiplier and a float divisor.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "mults")]
    public class Multipliers {
        /// <summary>
        /// Kept as raw text, so the serializer does not parse this value into a number.
        /// </summary>
        [XmlAttribute(AttributeName = "multcraft")]
        public string Multcraft {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "multcraftqueue")]
        public int Multcraftqueue {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "divcraft")]
        public float Divcraft {
            get;
            set;
        }
    }
}
