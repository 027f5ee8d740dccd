/*
 * Describes a reply with rank titles grouped by race and a flat list of clans, each identified by
 * id and title attributes. The root holds one ranks element with repeated race children, each race
 * holding its own repeated rank children. Root attributes carry an error value and several icon
 * and info settings.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.ChatInfo
{
    /// <summary>
    /// Chat info for client
    /// </summary>
    [XmlRoot(ElementName = "race")]
    public class Race
    {
        [XmlElement(ElementName = "rank")]
        public List<Rank> Rank { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
    }

    [XmlRoot(ElementName = "ranks")]
    public class Ranks
    {
        [XmlElement(ElementName = "race")]
        public List<Race> Race { get; set; }
    }

    /// <summary>
    /// Unlike the rank in the Chat namespace, this one carries id and title as attributes and has
    /// no text content.
    /// </summary>
    [XmlRoot(ElementName = "rank")]
    public class Rank
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }
    }

    [XmlRoot(ElementName = "clan")]
    public class Clan
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }
    }

    [XmlRoot(ElementName = "clans")]
    public class Clans
    {
        [XmlElement(ElementName = "clan")]
        public List<Clan> Clan { get; set; }
    }

    /// <summary>
    /// Every attribute is kept as an unparsed string, and any that is missing deserializes as null.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "ranks")]
        public Ranks Ranks { get; set; }
        [XmlElement(ElementName = "clans")]
        public Clans Clans { get; set; }
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }
        [XmlAttribute(AttributeName = "clan_icon_path")]
        public string Clan_icon_path { get; set; }
        [XmlAttribute(AttributeName = "clan_icon_template")]
        public string Clan_icon_template { get; set; }
        [XmlAttribute(AttributeName = "clan_info_url")]
        public string Clan_info_url { get; set; }
        [XmlAttribute(AttributeName = "rank_icon_url")]
        public string Rank_icon_url { get; set; }
        [XmlAttribute(AttributeName = "avatar_icon_url")]
        public string Avatar_icon_url { get; set; }
    }
}
