/*
 * Maps an XML reply to objects for XmlSerializer. A root element holds up to eight named list
 * elements, each a flat run of user elements, plus an error attribute. Each user has clan and nick
 * text, optional rank and priest badges, and a set of attributes, all kept as raw strings. Rank,
 * Priest and User override Equals and GetHashCode over all their properties. Users parsed from
 * different replies compare equal only when every field matches, and they can serve as keys in
 * hash-based collections.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Chat
{
    /// <summary>
    /// A rank badge read from &lt;rank icon="a.png"&gt;Captain&lt;/rank&gt; gets Icon "a.png" from
    /// the attribute and Text "Captain" from the element's text content; a missing attribute leaves
    /// Icon null.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "rank")]
    public class Rank
    {
        /// <summary>
        /// Path to clan icon 
        /// </summary>
        [XmlAttribute(AttributeName = "icon")]
        public string Icon { get; set; }

        /// <summary>
        /// Rank title
        /// </summary>
        [XmlText]
        public string Text { get; set; }
        /// <summary>
        /// Value equality uses ordinal, case-sensitive string comparison of both properties, and
        /// two nulls count as equal; `as` yields null for any other type, including Priest, so a
        /// Rank never equals a Priest with the same values.
        /// </summary>
        public override bool Equals(object obj)
        {
            var rank = obj as Rank;
            return rank != null &&
                   Icon == rank.Icon &&
                   Text == rank.Text;
        }

        /// <summary>
        /// Folds each property into a running value by multiply-and-add, over the same properties
        /// Equals compares, so equal ranks always hash alike; a null property contributes 0 through
        /// the default comparer, and the products overflow int, so this must run in unchecked
        /// arithmetic.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1757872878;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Icon);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
            return hashCode;
        }
    }

    /// <summary>
    /// One user entry; the same type fills all eight lists under Root, so which list a user belongs
    /// to comes only from the enclosing element, not from any field here. Level, Combat, Online and
    /// the gag fields are strings, so non-numeric or empty values deserialize without error and
    /// conversion is left to callers.
    /// </summary>
    [Serializable]
    [XmlRoot(ElementName = "user")]
    public class User
    {
        [XmlElement(ElementName = "clan")]
        public string Clan { get; set; }

        [XmlElement(ElementName = "nick")]
        public string Nick { get; set; }

        /// <summary>
        /// A nested element; when absent, Rank stays null, which Equals and GetHashCode handle
        /// through the default comparer.
        /// </summary>
        [XmlElement(ElementName = "rank")]
        public Rank Rank { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "race")]
        public string Race { get; set; }
        [XmlAttribute(AttributeName = "level")]
        public string Level { get; set; }

        [XmlAttribute(AttributeName = "combat")]
        public string Combat { get; set; }

        [XmlAttribute(AttributeName = "gag")]
        public string Gag { get; set; }

        [XmlAttribute(AttributeName = "gag_time")]
        public string Gag_time { get; set; }

        [XmlAttribute(AttributeName = "gag_reason")]
        public string Gag_reason { get; set; }

        [XmlAttribute(AttributeName = "clan_lnk")]
        public string Clan_lnk { get; set; }

        [XmlAttribute(AttributeName = "clan_ico")]
        public string Clan_ico { get; set; }

        [XmlAttribute(AttributeName = "online")]
        public string Online { get; set; }

        [XmlAttribute(AttributeName = "neig")]
        public string Neig { get; set; }

        [XmlAttribute(AttributeName = "advisor_icon")]
        public string Advisor_icon { get; set; }

        [XmlElement(ElementName = "priest")]
        public Priest Priest { get; set; }
        /// <summary>
        /// Compares all sixteen properties; Rank and Priest go through
        /// EqualityComparer&lt;T&gt;.Default, which treats two nulls as equal and otherwise calls
        /// their own Equals. A property added to User has to be added here and in GetHashCode
        /// alike, or equal users could hash differently.
        /// </summary>
        public override bool Equals(object obj)
        {
            var user = obj as User;
            return user != null &&
                   Clan == user.Clan &&
                   Nick == user.Nick &&
                   EqualityComparer<Rank>.Default.Equals(Rank, user.Rank) &&
                   Id == user.Id &&
                   Race == user.Race &&
                   Level == user.Level &&
                   Combat == user.Combat &&
                   Gag == user.Gag &&
                   Gag_time == user.Gag_time &&
                   Gag_reason == user.Gag_reason &&
                   Clan_lnk == user.Clan_lnk &&
                   Clan_ico == user.Clan_ico &&
                   Online == user.Online &&
                   Neig == user.Neig &&
                   Advisor_icon == user.Advisor_icon &&
                   EqualityComparer<Priest>.Default.Equals(Priest, user.Priest);
        }

        /// <summary>
        /// Same fold as Rank.GetHashCode over the sixteen properties in declaration order; because
        /// every setter is public, changing a property of a User already stored in a HashSet or
        /// used as a dictionary key changes its hash, and the entry can no longer be found.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 133393960;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Clan);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Nick);
            hashCode = hashCode * -1521134295 + EqualityComparer<Rank>.Default.GetHashCode(Rank);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Id);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Race);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Level);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Combat);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Gag);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Gag_time);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Gag_reason);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Clan_lnk);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Clan_ico);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Online);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Neig);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Advisor_icon);
            hashCode = hashCode * -1521134295 + EqualityComparer<Priest>.Default.GetHashCode(Priest);
            return hashCode;
        }
    }

    /// <summary>
    /// Each list wrapper maps its user children straight into a List&lt;User&gt;, in document
    /// order, with no inner wrapper element; the eight wrappers differ only in their element name.
    /// </summary>
    [XmlRoot(ElementName = "clan_list")]
    public class Clan_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "friends_list")]
    public class Friends_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "ignore_list")]
    public class Ignore_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "dealers_list")]
    public class Dealers_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "advisors_list")]
    public class Advisors_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }
    [Serializable]
    [XmlRoot(ElementName = "priest")]
    public class Priest
    {
        [XmlAttribute(AttributeName = "icon")]
        public string Icon { get; set; }
        [XmlText]
        public string Text { get; set; }
        public override bool Equals(object obj)
        {
            var priest = obj as Priest;
            return priest != null &&
                   Icon == priest.Icon &&
                   Text == priest.Text;
        }

        /// <summary>
        /// Same fold and seed as Rank.GetHashCode, so a Rank and a Priest with equal Icon and Text
        /// hash alike, yet Equals still keeps them apart.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 1757872878;
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Icon);
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Text);
            return hashCode;
        }
    }

    [XmlRoot(ElementName = "moders_list")]
    public class Moders_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "priest_list")]
    public class Priest_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "common_list")]
    public class Common_list
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }
    /// <summary>
    /// Each list element is optional, and its property stays null when it is absent; Error takes
    /// the root's error attribute and is null when that attribute is missing, so callers can test
    /// it before reading the lists.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "clan_list")]
        public Clan_list Clan_list { get; set; }
        [XmlElement(ElementName = "friends_list")]
        public Friends_list Friends_list { get; set; }
        [XmlElement(ElementName = "ignore_list")]
        public Ignore_list Ignore_list { get; set; }
        [XmlElement(ElementName = "dealers_list")]
        public Dealers_list Dealers_list { get; set; }
        [XmlElement(ElementName = "advisors_list")]
        public Advisors_list Advisors_list { get; set; }
        [XmlElement(ElementName = "moders_list")]
        public Moders_list Moders_list { get; set; }
        [XmlElement(ElementName = "priest_list")]
        public Priest_list Priest_list { get; set; }
        [XmlElement(ElementName = "common_list")]
        public Common_list Common_list { get; set; }
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }
    }

}
