/*
 * Maps a badge_prices XML element for XmlSerializer. Each badge_art child becomes one Badge, read
 * from its attributes, its own text and its desc child. Both types are structs, so a BadgePrices
 * that was never filled is still a value, and its Badges list is null.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "badge_prices")]
    public struct BadgePrices
    {
        /// <summary>
        /// Items inside badge_prices are named by this XmlElement name. The XmlRoot on Badge only
        /// applies when a Badge is the document root.
        /// </summary>
        [XmlElement(ElementName = "badge_art")]
        public List<Badge> Badges { get; set; }

    }

    /// <summary> Специальный предмет, который можно потратить, чтобы приобрести предмет в магазине </summary>
    [XmlRoot(ElementName = "badge_art")]
    public struct Badge : IBadgeData
    {
        [XmlAttribute(AttributeName = "is_item")]
        public bool IsItemInstance { get; set; }

        [XmlAttribute(AttributeName = "ts")]
        public string Timestamp { get; set; }
        /// <summary>
        /// Title is the text directly inside the badge_art element. Description comes from its desc
        /// child element.
        /// </summary>
        [XmlText]
        public string Title { get; set; }
        [XmlElement(ElementName = "desc")]
        public string Description { get; set; }
        [XmlAttribute(AttributeName = "badge_tradeable")]
        public bool Tradeable { get; set; }
        [XmlAttribute(AttributeName = "badge_art_id")]
        public long ArticuleId { get; set; }
        [XmlAttribute(AttributeName = "badge_art")]
        public long Articule { get; set; }
        /// <summary>
        /// BadgePrice, BadgePriceOrg and BadgeAmount are int attributes, so the serializer needs a
        /// number in each one that is present. The two sale values below stay raw strings.
        /// </summary>
        [XmlAttribute(AttributeName = "badge_price")]
        public int BadgePrice { get; set; }
        /// <summary> Цена до скидки </summary>
        [XmlAttribute(AttributeName = "badge_price_org")]
        public int BadgePriceOrg { get; set; }
        [XmlAttribute(AttributeName = "badge_price_sale")]
        public string BadgePriceSale { get; set; }
        /// <summary> Абсолютная скидка </summary>
        [XmlAttribute(AttributeName = "badge_price_sale_abs")]
        public string BadgePriceSaleAbs { get; set; }
        [XmlAttribute(AttributeName = "badge_color")]
        public string BadgeColor { get; set; }
        [XmlAttribute(AttributeName = "badge_amount")]
        public int BadgeAmount { get; set; }

        /// <summary>
        /// img and img_back are the default image paths. The platform-specific foreground paths in
        /// the region below are separate attributes and are read independently.
        /// </summary>
        [XmlAttribute(AttributeName = "img")]
        public string PathToForegroundFile { get; set; }

        [XmlAttribute(AttributeName = "img_back")]
        public string PathToBackgroundFile { get; set; }

        #region Дополнительные атрибуты
        [XmlAttribute(AttributeName = "img_webgl")]
        public string PathToForegroundWebGL { get; set; }
        [XmlAttribute(AttributeName = "img_desktop")]
        public string PathToForegroundDesktop { get; set; }
        [XmlAttribute(AttributeName = "img_android")]
        public string PathToForegroundAndroid { get; set; }
        [XmlAttribute(AttributeName = "img_ios")]
        public string PathToForegroundIos { get; set; }
        #endregion
    }
}
