/*
 * Adds the ready attribute to UserAttributes, kept as a raw string.
 */
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;

namespace ZenbeRix.GroupRaid.Scripts
{
    [XmlRoot(ElementName="user")]
    public class User : UserAttributes {
        [XmlAttribute(AttributeName="ready")]
        public string ReadyStatus { get; set; }
    }
}
