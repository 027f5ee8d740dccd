/*
 * Maps a rule XML element to its title element and id attribute.
 */
using System.Xml.Serialization;

namespace ZenbeRix.GroupRaid.Scripts
{
    [XmlRoot(ElementName="rule")]
    public class RaidsRoot
    {
        [XmlElement(ElementName="title")]
        public string Title { get; set; }
        [XmlAttribute(AttributeName="id")]
        public string Id { get; set; }
    }
}
