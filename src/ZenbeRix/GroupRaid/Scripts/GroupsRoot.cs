/*
 * Maps the groups XML reply: the group elements, plus the busy and total map counts and the user
 * expiry from attributes, along with the members PriceAttributes adds.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;

namespace ZenbeRix.GroupRaid.Scripts
{
    [XmlRoot(ElementName="groups")]
    public class GroupsRoot : PriceAttributes {
        [XmlElement(ElementName="group")]
        public List<Group> Group { get; set; }
        [XmlAttribute(AttributeName="busy_maps")]
        public string BusyCount { get; set; }
        [XmlAttribute(AttributeName="count_maps")]
        public string FullCount { get; set; }
        [XmlAttribute(AttributeName="user_expire")]
        public int ExpireTime { get; set; }
    }
}
