/*
 * Maps a chat message reply for XmlSerializer: a root holding a message list, a status element and
 * an error attribute. Each message carries a sender, optional recipients and text, and optional
 * extras: a link, an image, buttons, art lists, items, and counted elements exp, glory, frags,
 * money, money_real and money_teeth. The status element reports last message ids and timers. All
 * values, counts, ids and times included, stay strings, so parsing never fails on their format and
 * conversion is left to the reader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using VelroLix.XmlModels.Rewards.Shop;

namespace VelroLix.XmlModels.ChatMessages
{
    /// <summary>
    /// XmlRoot matters only if From is deserialized as a document on its own; nested in a message,
    /// the name comes from Message.From's XmlElement.
    /// </summary>
    [XmlRoot(ElementName = "from")]
    public class From
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "nick")]
        public string Nick { get; set; }
        [XmlAttribute(AttributeName = "race_id")]
        public string Race_id { get; set; }
        [XmlAttribute(AttributeName = "rank")]
        public string Rank { get; set; }
        [XmlAttribute(AttributeName = "cln")]
        public string Cln { get; set; }
        [XmlAttribute(AttributeName = "avatar")]
        public string Avatar { get; set; }
        [XmlAttribute(AttributeName = "short_action_list")]
        public string Short_action_list { get; set; }
    }

    /// <summary>
    /// Every child and attribute is optional; whatever the message XML omits stays null, so
    /// consumers check each part before use.
    /// </summary>
    [XmlRoot(ElementName = "message")]
    public class Message
    {
        [XmlElement(ElementName = "from")]
        public From From { get; set; }
        [XmlElement(ElementName = "text")]
        public string Text { get; set; }
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }
        [XmlAttribute(AttributeName = "type_window")]
        public string Type_window { get; set; }
        [XmlAttribute(AttributeName = "custom_background")]
        public string Custom_background { get; set; }
        [XmlAttribute(AttributeName = "time")]
        public string Time { get; set; }
        [XmlAttribute(AttributeName = "channel")]
        public string Channel { get; set; }
        [XmlAttribute(AttributeName = "to_me")]
        public string To_me { get; set; }
        [XmlAttribute(AttributeName = "from_me")]
        public string From_me { get; set; }
        /// <summary>
        /// Recipients appear as user elements inside a single to element, each with id, nick and
        /// race_id.
        /// </summary>
        [XmlElement(ElementName = "to")]
        public To To { get; set; }
        [XmlElement(ElementName = "url")]
        public Url Url { get; set; }
        [XmlElement(ElementName = "url_img")]
        public string UrlImg { get; set; }
        [XmlElement(ElementName = "buttons")]
        public Buttons Buttons { get; set; }
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        [XmlElement(ElementName = "exp")]
        public Exp Exp { get; set; }
        [XmlElement(ElementName = "glory")]
        public Glory Glory { get; set; }
        [XmlElement(ElementName = "frags")]
        public Frags Frags { get; set; }
        [XmlElement(ElementName = "money")]
        public Money Money { get; set; }
        [XmlElement(ElementName = "money_real")]
        public MoneyReal MoneyReal { get; set; }
        [XmlElement(ElementName = "money_teeth")]
        public MoneyTeeth MoneyTeeth { get; set; }
        /// <summary>
        /// The four art properties share the Arts type and are told apart only by element name:
        /// arts, arts_get, arts_del and art_items.
        /// </summary>
        [XmlElement(ElementName = "arts")]
        public Arts Arts { get; set; }
        [XmlElement(ElementName = "arts_get")]
        public Arts ArtsGet { get; set; }
        [XmlElement(ElementName = "arts_del")]
        public Arts ArtsDel { get; set; }
        [XmlElement(ElementName = "art_items")]
        public Arts ArtsItems { get; set; }
        /// <summary>
        /// Repeated item elements directly under message, read with the Item type from
        /// Rewards.Shop; the full name keeps the reference tied to that namespace.
        /// </summary>
        [XmlElement(ElementName = "item")]
        public List<VelroLix.XmlModels.Rewards.Shop.Item> Item { get; set; }
    }

    [XmlRoot(ElementName = "stats")]
    public class Stats
    {
        [XmlElement(ElementName = "stat")]
        public List<Stat> Stat { get; set; }
    }

    /// <summary>
    /// Each stat element gives its val attribute as Value and its text content as Text.
    /// </summary>
    [XmlRoot(ElementName = "stat")]
    public class Stat
    {
        [XmlAttribute(AttributeName = "val")]
        public string Value { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// Exp, Glory, Frags, Money, MoneyReal, MoneyTeeth and Cost share one shape: a single count
    /// attribute kept as text.
    /// </summary>
    [XmlRoot(ElementName = "exp")]
    public class Exp
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "glory")]
    public class Glory
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "frags")]
    public class Frags
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "money")]
    public class Money
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "money_real")]
    public class MoneyReal
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "money_teeth")]
    public class MoneyTeeth
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "arts")]
    public class Arts
    {
        [XmlElement(ElementName = "art")]
        public List<Art> Art { get; set; }
    }

    /// <summary>
    /// Art has no XmlRoot, since it is only read as a nested art element whose name comes from
    /// Arts.Art.
    /// </summary>
    public class Art
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "item_id")]
        public string ItemId { get; set; }
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    [XmlRoot(ElementName = "user")]
    public class User
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "nick")]
        public string Nick { get; set; }
        [XmlAttribute(AttributeName = "race_id")]
        public string Race_id { get; set; }
    }

    [XmlRoot(ElementName = "to")]
    public class To
    {
        [XmlElement(ElementName = "user")]
        public List<User> User { get; set; }
    }

    [XmlRoot(ElementName = "cost")]
    public class Cost
    {
        [XmlAttribute(AttributeName = "count")]
        public string Count { get; set; }
    }

    /// <summary>
    /// A button reads lable and action child elements and an optional cost element holding a count.
    /// </summary>
    [XmlRoot(ElementName = "button")]
    public class Button
    {
        [XmlElement(ElementName = "lable")]
        public string Lable { get; set; }
        [XmlElement(ElementName = "action")]
        public string Action { get; set; }
        [XmlElement(ElementName = "cost")]
        public Cost Cost { get; set; }
    }

    [XmlRoot(ElementName = "buttons")]
    public class Buttons
    {
        [XmlElement(ElementName = "button")]
        public List<Button> Button { get; set; }
    }

    [XmlRoot(ElementName = "url")]
    public class Url
    {
        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
        [XmlAttribute(AttributeName = "top")]
        public string Top { get; set; }
        [XmlAttribute(AttributeName = "horizontalCenter")]
        public string HorizontalCenter { get; set; }
    }

    /// <summary>
    /// The element name must match the reply exactly, since XmlSerializer matching is spelling- and
    /// case-sensitive; a mismatch leaves Root.Mesages null without any error.
    /// </summary>
    [XmlRoot(ElementName = "mesages")]
    public class Mesages
    {
        [XmlElement(ElementName = "message")]
        public List<Message> Message { get; set; }
    }

    /// <summary>
    /// RaceChat is matched with that exact casing, unlike the lower-case names beside it.
    /// </summary>
    [XmlRoot(ElementName = "status")]
    public class Status
    {
        [XmlAttribute(AttributeName = "last_grp_id")]
        public string Last_grp_id { get; set; }
        [XmlAttribute(AttributeName = "last_prv_id")]
        public string Last_prv_id { get; set; }
        [XmlAttribute(AttributeName = "loc_id")]
        public string Loc_id { get; set; }
        [XmlAttribute(AttributeName = "reload_in")]
        public string Reload_in { get; set; }
        [XmlAttribute(AttributeName = "message_sent")]
        public string Message_sent { get; set; }
        [XmlAttribute(AttributeName = "timer")]
        public string Timer { get; set; }
        [XmlAttribute(AttributeName = "RaceChat")]
        public string RaceChat { get; set; }
    }

    /// <summary>
    /// Mesages and Status stay null when their elements are missing, as does Error without the
    /// attribute.
    /// </summary>
    [XmlRoot(ElementName = "root")]
    public class Root
    {
        [XmlElement(ElementName = "mesages")]
        public Mesages Mesages { get; set; }
        [XmlElement(ElementName = "status")]
        public Status Status { get; set; }
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }
    }
}
