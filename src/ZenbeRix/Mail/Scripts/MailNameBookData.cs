/*
 * Describes the XML reply for the mail address book. Its root carries an error attribute and one
 * note element per contact. Every contact field is an attribute of that note, covering the entry
 * id, the friend's id and nick, clan name and icon, and rank title and icon.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZenbeRix.Mail.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class MailNameBookDataRoot
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlElement(ElementName = "note")]
        public List<MailNameBookContactData> Contacts { get; set; }
    }

    public class MailNameBookContactData
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "friend_id")]
        public int FriendId { get; set; }

        [XmlAttribute(AttributeName = "friend_nick")]
        public string FriendNick { get; set; }

        [XmlAttribute(AttributeName = "friend_clan")]
        public string FriendClan { get; set; }

        [XmlAttribute(AttributeName = "friend_clan_icon")]
        public string FriendClanIcon { get; set; }

        /// <summary>
        /// The attribute is friend_rank_title, but the property is FriendRank, so search by
        /// attribute name when matching server data.
        /// </summary>
        [XmlAttribute(AttributeName = "friend_rank_title")]
        public string FriendRank { get; set; }

        [XmlAttribute(AttributeName = "friend_rank_icon")]
        public string FriendRankIcon { get; set; }
    }
}
