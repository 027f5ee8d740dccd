/*
 * XmlSerializer mapping classes for raid rule and group list replies. Every value is kept as a
 * string, so codes such as StateId, ReadyStatus and Creator are compared as text by the row UI.
 * Elements become child-element properties and XmlAttribute properties read attributes of the same
 * tag.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.GroupRaid.Scripts
{
    /// <summary>
    /// Maps a rule element: its id attribute and its title child element.
    /// </summary>
    [XmlRoot(ElementName="rule")]
    public class RaidsRoot
    {
        [XmlElement(ElementName="title")]
        public string Title { get; set; }
        [XmlAttribute(AttributeName="id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName="groups")]
    public class GroupsRoot
    {
        /// <summary>
        /// Each repeated group child element becomes one entry of this list, with no wrapper
        /// element.
        /// </summary>
        [XmlElement(ElementName="group")]
        public List<Group> Group { get; set; }
        [XmlAttribute(AttributeName="busy_maps")]
        public string BusyCount { get; set; }
        [XmlAttribute(AttributeName="count_maps")]
        public string FullCount { get; set; }
        [XmlAttribute(AttributeName="user_expire")]
        public string ExpireTime { get; set; }
        [XmlAttribute(AttributeName="price_money")]
        public string PriceMoney { get; set; }
        [XmlAttribute(AttributeName="price_teeth")]
        public string PriceTeeth { get; set; }
        [XmlAttribute(AttributeName="price_real")]
        public string PriceReal { get; set; }
        [XmlAttribute(AttributeName="price_art_id")]
        public string PriceArtId { get; set; }
        [XmlAttribute(AttributeName="price_value")]
        public string PriceValue { get; set; }
        [XmlAttribute(AttributeName="usr_art_count")]
        public string PriceArtUserCount { get; set; }
    }

    [XmlRoot(ElementName="group")]
    public class Group
    {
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
        /// <summary>
        /// The row UI checks StateId, not State. A value of "2" shows ready marks, and "0" or "1"
        /// allow exit or kick for the creator.
        /// </summary>
        [XmlAttribute(AttributeName="state_id")]
        public string StateId { get; set; }
        [XmlAttribute(AttributeName="expire")]
        public string Expire { get; set; }
        /// <summary>
        /// Holds an id as text, matched against User.Id and against the current player's
        /// PlayerId.ToString().
        /// </summary>
        [XmlAttribute(AttributeName="creator")]
        public string Creator { get; set; }
    }
}
