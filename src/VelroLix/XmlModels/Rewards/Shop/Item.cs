/*
 * Maps one medal for XmlSerializer. Its scalar attributes are raw strings. Child elements carry
 * the item that can pay for it, its requirements with have and need counts, and its stat lines
 * with values. Tab is the shape of one shop tab. No list is initialized, so a missing reqs or
 * stats element gives a null object, and one without children gives a null list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace VelroLix.XmlModels.Rewards.Shop
{
    /// <summary>
    /// A medal as the shop and a chat message's "item" carry it (read by VelroLix.Rewards.Medal).
    /// </summary>
    [XmlRoot(ElementName = "item")]
    public class Item
    {
        /// <summary>
        /// Every attribute stays text, including prices, levels, order and tab ids. A missing
        /// attribute gives null, so conversion and its defaults belong to the reader.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }
        [XmlAttribute(AttributeName = "descr")]
        public string Descr { get; set; }
        [XmlAttribute(AttributeName = "img")]
        public string Img { get; set; }
        [XmlAttribute(AttributeName = "open_level")]
        public string Open_level { get; set; }
        [XmlAttribute(AttributeName = "passed")]
        public string Passed { get; set; }
        [XmlAttribute(AttributeName = "award_time")]
        public string Award_time { get; set; }
        [XmlAttribute(AttributeName = "price")]
        public string Price { get; set; }
        [XmlAttribute(AttributeName = "price_org")]
        public string Price_org { get; set; }
        [XmlAttribute(AttributeName = "buy_lvl")]
        public string Buy_lvl { get; set; }
        [XmlAttribute(AttributeName = "achieve")]
        public string Achieve { get; set; }
        [XmlAttribute(AttributeName = "order_id")]
        public string Order_id { get; set; }
        [XmlAttribute(AttributeName = "tab_id")]
        public string Tab_id { get; set; }
        [XmlAttribute(AttributeName = "flags")]
        public string Flags { get; set; }
        /// <summary>
        /// Null when the medal has no art_id_data element.
        /// </summary>
        [XmlElement(ElementName = "art_id_data")]
        public Art_id_data Art_id_data { get; set; }
        [XmlElement(ElementName = "reqs")]
        public Reqs Reqs { get; set; }
        [XmlElement(ElementName = "stats")]
        public Stats Stats { get; set; }
    }

    [XmlRoot(ElementName = "art_id_data")]
    public class Art_id_data
    {
        /// <summary>
        /// The attributes give the paying item's id, price, original price and picture. The
        /// element's text is kept in Text.
        /// </summary>
        [XmlAttribute(AttributeName = "art_id")]
        public string Art_id { get; set; }
        [XmlAttribute(AttributeName = "art_price")]
        public string Art_price { get; set; }
        [XmlAttribute(AttributeName = "art_price_org")]
        public string Art_price_org { get; set; }
        [XmlAttribute(AttributeName = "art_pic")]
        public string Art_pic { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "reqs")]
    public class Reqs
    {
        [XmlElement(ElementName = "req")]
        public List<Req> Req { get; set; }
    }

    [XmlRoot(ElementName = "req")]
    public class Req
    {
        /// <summary>
        /// Have and Need stay text: have "3" and need "5" give Have "3" and Need "5", and comparing
        /// them is up to the reader.
        /// </summary>
        [XmlAttribute(AttributeName = "have")]
        public string Have { get; set; }
        [XmlAttribute(AttributeName = "need")]
        public string Need { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "stats")]
    public class Stats
    {
        [XmlElement(ElementName = "stat")]
        public List<Stat> Stat { get; set; }
    }

    [XmlRoot(ElementName = "stat")]
    public class Stat
    {
        /// <summary>
        /// Val is an attribute, while Text is the stat element's own text.
        /// </summary>
        [XmlAttribute(AttributeName = "val")]
        public string Val { get; set; }
        [XmlText]
        public string Text { get; set; }
    }

    [XmlRoot(ElementName = "tab")]
    public class Tab
    {
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }
        [XmlAttribute(AttributeName = "title")]
        public string Title { get; set; }
    }
}
