/*
 * Declares the XML shapes of the server's item-creation responses as nested classes that
 * CreatingDataProvider deserializes with XmlSerializer. The outer MonoBehaviour has no members of
 * its own and only groups the nested types. XmlRoot names matter only for the type used as the
 * document root. Nested types such as Slot or Aura take their element names from the XmlElement on
 * the parent's property.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenbeRix.Smithy.Exchange.Scripts;
using ZenbeRix.Smithy.Reforging;
using Prividex.Code.Common.Data.Item;
using UnityEngine;

namespace ZenbeRix.Smithy.Creating.Scripts
{
    public class CreatingXmlStructures : MonoBehaviour
    {
        /// <summary>
        /// Response of the "start" requests, listing the selectable slots and levels.
        /// </summary>
        [XmlRoot(ElementName = "root")]
        public class CreatingInfoRoot
        {
            [XmlElement(ElementName = "vipart")] public string Vipart { get; set; }
            /// <summary>
            /// With XmlElement on a List, repeated &lt;slot&gt; elements sit directly under the
            /// root with no wrapper element, and each one becomes a list entry.
            /// </summary>
            [XmlElement(ElementName = "slot")] public List<Slot> Slots { get; set; }
            [XmlElement(ElementName = "level")] public List<Level> Levels { get; set; }
            [XmlAttribute(AttributeName = "type")] public string Type { get; set; }
        }

        [XmlRoot(ElementName = "slot")]
        public class Slot
        {
            [XmlAttribute(AttributeName = "val")] public int Val { get; set; }
            [XmlAttribute(AttributeName = "title")] public string Title { get; set; }
        }

        [XmlRoot(ElementName = "level")]
        public class Level
        {
            [XmlAttribute(AttributeName = "val")] public int Val { get; set; }
            [XmlAttribute(AttributeName = "level")] public int Lvl { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class BackpackItemsRoot
        {
            [XmlElement(ElementName = "item")] public List<FullItemData> Items { get; set; }
        }

        /// <summary>
        /// Matches a response whose root element is &lt;items&gt; rather than &lt;root&gt;.
        /// LoadCreatingInfoBySlot uses it for that reason.
        /// </summary>
        [XmlRoot(ElementName = "items")]
        public class BackpackItemsRoot2
        {
            [XmlElement(ElementName = "item")] public List<FullItemData> Items { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class AuraRoot
        {
            [XmlElement(ElementName = "aura")] public List<Aura> Auras { get; set; }
            /// <summary>
            /// Kept as a string here, while CreatingDataRoot parses its price as a float.
            /// </summary>
            [XmlElement(ElementName = "price")] public string Price { get; set; }
            [XmlAttribute(AttributeName = "type")] public string Type { get; set; }
        }

        [XmlRoot(ElementName = "aura")]
        public class Aura
        {
            [XmlAttribute(AttributeName = "title")]
            public string Title { get; set; }

            [XmlAttribute(AttributeName = "rule")]
            public int Rule { get; set; }

            [XmlAttribute(AttributeName = "type")] public string Type { get; set; }

            [XmlAttribute(AttributeName = "art_type")]
            public string ArtType { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class CreatingDataRoot
        {
            /// <summary>
            /// Reuses the stats shape from the reforging structures, so changes to
            /// ReforgingXmlStructures.SmithyStats change this response's mapping too.
            /// </summary>
            [XmlElement(ElementName = "stats")] public ReforgingXmlStructures.SmithyStats Stats { get; set; }
            [XmlElement(ElementName = "picture")] public List<Picture> Pictures { get; set; }
            [XmlElement(ElementName = "title")] public Title Title { get; set; }
            [XmlElement(ElementName = "disc")] public List<ExchangeXMLStructures.Discount> Discounts { get; set; }
            /// <summary>
            /// XmlSerializer reads float elements in XML number format, with a dot as the decimal
            /// separator regardless of the device culture. Text that is not a valid number makes
            /// deserialization throw.
            /// </summary>
            [XmlElement(ElementName = "price")] public float Price { get; set; }
            [XmlElement(ElementName = "price_orig")] public float PriceOriginal { get; set; }
            [XmlElement(ElementName = "need_rune")] public string NeedRune { get; set; }
            [XmlElement(ElementName = "item")] public FullItemData Item { get; set; }
            [XmlAttribute(AttributeName = "error")] public string Error { get; set; }
            /// <summary>
            /// An int attribute missing from the XML stays at its default of 0.
            /// </summary>
            [XmlAttribute(AttributeName = "max_effect")] public int MaxEffect { get; set; }
        }

        [XmlRoot(ElementName = "picture")]
        public class Picture
        {
            /// <summary>
            /// LoadTextureData reads only ImgAndroid, ImgIos, ImgWebgl and ImgDesktop, choosing one
            /// by platform. Val, Img and ImgUnity are not used there.
            /// </summary>
            [XmlAttribute(AttributeName = "val")] public string Val { get; set; }
            [XmlAttribute(AttributeName = "img")] public string Img { get; set; }
            [XmlAttribute(AttributeName = "img_unity")] public string ImgUnity { get; set; }
            [XmlAttribute(AttributeName = "img_webgl")] public string ImgWebgl { get; set; }
            [XmlAttribute(AttributeName = "img_desktop")] public string ImgDesktop { get; set; }
            [XmlAttribute(AttributeName = "img_ios")] public string ImgIos { get; set; }
            [XmlAttribute(AttributeName = "img_android")] public string ImgAndroid { get; set; }
        }

        [XmlRoot(ElementName = "title")]
        public class Title
        {
            [XmlAttribute(AttributeName = "val")] public string Val { get; set; }
        }
    }
}
