/*
 * Maps one prof XML element to a profession record. The title and description come from child
 * elements, while the id, a numeric value, an is_real flag, an image and a clan profession marker
 * come from attributes.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "prof")]
    public class ProfessionData {
        [XmlElement(ElementName = "title")]
        public string Title {
            get;
            set;
        }

        [XmlElement(ElementName = "description")]
        public string Description {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "id")]
        public string Id {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "value")]
        public int Value {
            get;
            set;
        }

        /// <summary>
        /// Kept as the integer the XML carries rather than a bool, unlike the boolean attributes on
        /// RecipeData.
        /// </summary>
        [XmlAttribute(AttributeName = "is_real")]
        public int IsReal {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "img")]
        public string Img {
            get;
            set;
        }

        [XmlAttribute(AttributeName = "clanProf")]
        public string ClanProf {
            get;
            set;
        }
    }
}
