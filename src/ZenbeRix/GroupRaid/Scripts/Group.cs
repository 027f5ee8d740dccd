/*
 * Maps a group XML element for XmlSerializer. The title and repeated user children are elements,
 * and the id, invisible, state and timing fields are attributes.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.GroupRaid.Scripts
{
    [XmlRoot(ElementName="group")]
    public class Group {
        [XmlElement(ElementName="title")]
        public string Title { get; set; }
        [XmlElement(ElementName="user")]
        public List<User> Users { get; set; }
        [XmlAttribute(AttributeName="id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName="invisible")]
        public string Invisible { get; set; }
        [XmlAttribute(AttributeName="state")]
        public string State { get; set; }
        [XmlAttribute(AttributeName="state_id")]
        public string StateId { get; set; }
        /// <summary>
        /// Expire and Creator are parsed as numbers, so a non-numeric attribute value makes
        /// deserialization fail. Creator is compared with player ids to find the group leader.
        /// </summary>
        [XmlAttribute(AttributeName="expire")]
        public long Expire { get; set; }
        [XmlAttribute(AttributeName="creator")]
        public long Creator { get; set; }
    }
}
