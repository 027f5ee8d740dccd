/*
 * Defines the XmlSerializer shapes for smithy reforging XML documents: plain item lists, art item
 * lists, and stat limits with pricing and clan attributes. The nested classes carry no logic.
 * XmlSerializer maps child elements and attributes onto their properties by the names given in the
 * attributes. For stats, the path runs from StatsDataRoot to its SmithyStats element and then to
 * each SmithyStat in that element's list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.Smithy.Reforging
{
    /// <summary>
    /// The outer MonoBehaviour only contains the nested types, which are referred to by qualified
    /// name, such as ReforgingXmlStructures.StatsDataRoot.
    /// </summary>
    public class ReforgingXmlStructures : MonoBehaviour
    {
        /// <summary>
        /// ItemsDataRoot, StatsDataRoot and ArtsRoot all map an element named root, so the root
        /// name alone does not say which type fits a document. The caller must choose the matching
        /// type.
        /// </summary>
        [XmlRoot(ElementName = "root")]
        public class ItemsDataRoot
        {
            [XmlElement(ElementName = "item")] public List<FullItemData> Items { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class StatsDataRoot
        {
            [XmlElement(ElementName = "stats")] public SmithyStats Stats { get; set; }
            /// <summary>
            /// When the error attribute is absent, XmlSerializer leaves this string null.
            /// </summary>
            [XmlAttribute(AttributeName = "error")] public string Error { get; set; }

            [XmlAttribute(AttributeName = "max_effect")]
            public int MaxEffect { get; set; }

            /// <summary>
            /// XmlSerializer parses floats in invariant XML number format, so a value of 12.5 reads
            /// as 12.5, while 12,5 makes deserialization throw.
            /// </summary>
            [XmlAttribute(AttributeName = "change_price")]
            public float ChangPrice { get; set; }

            [XmlAttribute(AttributeName = "change_price_orig")]
            public float ChangPriceOriginal { get; set; }

            /// <summary>
            /// This is the raw attribute text, which is not split into separate ids here.
            /// </summary>
            [XmlAttribute(AttributeName = "art_discount")]
            public string DiscountIds { get; set; }

            [XmlAttribute(AttributeName = "clan_owner")]
            public string ClanOwner { get; set; }

            [XmlAttribute(AttributeName = "clan_title")]
            public string ClanTitle { get; set; }
        }

        [XmlRoot(ElementName = "stats")]
        public class SmithyStats
        {
            [XmlElement(ElementName = "stat")] public List<SmithyStat> Stat { get; set; }
        }

        [XmlRoot(ElementName = "stat")]
        public class SmithyStat
        {
            [XmlAttribute(AttributeName = "chrs_id")]
            public int Id { get; set; }

            [XmlAttribute(AttributeName = "max")] public int Max { get; set; }

            [XmlAttribute(AttributeName = "title")]
            public string Title { get; set; }

            [XmlAttribute(AttributeName = "mult")] public int Mult { get; set; }

            [XmlAttribute(AttributeName = "block_group")]
            public string BlockGroup { get; set; }

            [XmlAttribute(AttributeName = "block_pair")]
            public string BlockPair { get; set; }

            /// <summary>
            /// Being an int, this reads as 0 when the attribute is missing. An empty or non-numeric
            /// attribute value makes deserialization throw.
            /// </summary>
            [XmlAttribute(AttributeName = "block_weap")]
            public int BlockWeap { get; set; }
        }

        [XmlRoot(ElementName = "root")]
        public class ArtsRoot
        {
            [XmlElement(ElementName = "item")] public List<FullItemData> Items { get; set; }
            /// <summary>
            /// Type is a free-form string copied from the root element's type attribute, with no
            /// check on its value.
            /// </summary>
            [XmlAttribute(AttributeName = "type")] public string Type { get; set; }
        }
    }
}
