using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Rewards.Shop
{
    /// <summary>
    /// srv/user/awards: the player's money and level, the hours a medal may be bought for, the tabs
    /// and the medals.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "money")]
        public Money Money { get; set; }
        [XmlElement(ElementName = "user")]
        public User User { get; set; }
        [XmlElement(ElementName = "time_limits")]
        public Time_limits Time_limits { get; set; }
        [XmlElement(ElementName = "tabs")]
        public Tabs Tabs { get; set; }
        [XmlElement(ElementName = "item")]
        public List<Item> Item { get; set; }
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Adds the other list's medals to these (another player's medals, bought and earned, shown
        /// as one list).
        /// </summary>
        public void JoinWith(Root other) => Item.AddRange(other.Item);
    }

    [XmlRoot(ElementName = "time_limits")]
    public class Time_limits
    {
        [XmlElement(ElementName = "time")]
        public List<Time> Time { get; set; }
    }

    [XmlRoot(ElementName = "time")]
    public class Time
    {
        [XmlAttribute(AttributeName = "time_limit")]
        public string Time_limit { get; set; }
        [XmlAttribute(AttributeName = "limit_discount")]
        public string Limit_discount { get; set; }
    }

    [XmlRoot(ElementName = "tabs")]
    public class Tabs
    {
        [XmlElement(ElementName = "tab")]
        public List<Tab> Tab { get; set; }
    }
}
