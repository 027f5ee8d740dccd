/*
 * XmlSerializer models for the wheel data response. A root element carries the title, description,
 * background picture and rule id, plus a button list and a sector list. Each sector can hold art
 * items. The controller sorts the sectors by Id and pairs buttons with its bindings by index.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.LuckyWheel.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class LuckyWheelDataRoot
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
        [XmlElement(ElementName = "buttons")]
        public Buttons Buttons { get; set; }
        [XmlElement(ElementName = "sectors")]
        public Sectors Sectors { get; set; }
        [XmlAttribute(AttributeName = "rule_id")]
        public int RuleId { get; set; }
        [XmlAttribute(AttributeName = "pic")]
        public string BackgroundPic { get; set; }
    }

    [XmlRoot(ElementName = "buttons")]
    public class Buttons
    {
        /// <summary>
        /// XmlElement on a list reads repeated button elements placed directly inside buttons.
        /// </summary>
        [XmlElement(ElementName = "button")]
        public List<LuckyWheelButton> List { get; set; }
    }

    [XmlRoot(ElementName = "button")]
    public class LuckyWheelButton
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        [XmlAttribute(AttributeName = "price")]
        public decimal Price { get; set; }
        [XmlAttribute(AttributeName = "button_id")]
        public int Id { get; set; }
        /// <summary>
        /// Sent back unchanged as buttontype in the roll request.
        /// </summary>
        [XmlAttribute(AttributeName = "button_type")]
        public int Type { get; set; }
        [XmlAttribute(AttributeName = "button_art_id")]
        public int ArtId { get; set; }
        [XmlAttribute(AttributeName = "button_art_id_count")]
        public int ArtCount { get; set; }
        [XmlAttribute(AttributeName = "button_art_id_title")]
        public string ArtTitle { get; set; }
        /// <summary>
        /// Loaded under a "files/" prefix; the art money item needs this and ArtTitle both
        /// non-empty.
        /// </summary>
        [XmlAttribute(AttributeName = "button_art_id_pic")]
        public string ArtPic { get; set; }
        [XmlAttribute(AttributeName = "button_money_type")]
        public int MoneyType { get; set; }
        [XmlAttribute(AttributeName = "pic")]
        public string Pic { get; set; }
    }

    [XmlRoot(ElementName = "sectors")]
    public class Sectors
    {
        [XmlElement(ElementName = "sector")]
        public List<LuckyWheelSector> List { get; set; }
    }

    [XmlRoot(ElementName = "sector")]
    public class LuckyWheelSector
    {
        [XmlElement(ElementName = "art")]
        public Art Art { get; set; }
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        /// <summary>
        /// Sectors are sorted ascending by this value and matched against the roll result's res.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }
        /// <summary>
        /// The sector controller uses MoneyType - 1 as a sprite index, so values start at 1.
        /// </summary>
        [XmlAttribute(AttributeName = "money_type")]
        public int MoneyType { get; set; }
        /// <summary>
        /// Kept as text; a value of exactly "1" hides the sector's count label.
        /// </summary>
        [XmlAttribute(AttributeName = "prize_count")]
        public string PrizeCount { get; set; }
    }

    [XmlRoot(ElementName = "art")]
    public class Art
    {
        /// <summary>
        /// The sector controller shows only the first item, and only when its ArticuleId is above
        /// zero.
        /// </summary>
        [XmlElement(ElementName = "item")]
        public List<FullItemData> Item { get; set; }
    }
}
