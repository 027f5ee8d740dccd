/*
 * Maps money elements carrying a real attribute and user elements carrying a level attribute, both
 * kept as strings.
 */
using System.Xml;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Rewards.Shop
{
    [XmlRoot(ElementName = "money")]
    public class Money
    {
        [XmlAttribute(AttributeName = "real")]
        public string Real { get; set; }
    }

    [XmlRoot(ElementName = "user")]
    public class User
    {
        [XmlAttribute(AttributeName = "level")]
        public string Level { get; set; }
    }
}
