/*
 * Declares the classes that XmlSerializer maps rating XML onto, nested inside a MonoBehaviour that
 * adds no behaviour of its own. RatingDataRoot reads a root element that holds a list of rating
 * elements, while RatingItemsDataRoot reads the same root name with a single rating. Each Rating
 * carries its rating_items, whose item list holds the per-entry data and a rank. Each property's
 * Xml attribute decides whether it is read from an XML attribute or a child element.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingXmlStructures : MonoBehaviour
    {

        // ======================================================
        // XML ROOT

        [XmlRoot(ElementName = "root")]
        public class RatingDataRoot
        {

            /// <summary>
            /// Because XmlElement is placed on a List, each rating child becomes one list entry
            /// directly, with no wrapping element between root and rating.
            /// </summary>
            [XmlElement(ElementName = "rating")]
            public List<Rating> Rating { get; set; }


            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
        }

        /// <summary>
        /// This class uses the same root element name as RatingDataRoot, so the caller picks which
        /// shape to deserialize into. This one holds just one Rating.
        /// </summary>
        [XmlRoot(ElementName = "root")]
        public class RatingItemsDataRoot
        {

            [XmlElement(ElementName = "rating")]
            public Rating Rating { get; set; }


            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
        }

        [XmlRoot(ElementName = "rating")]
        public class Rating
        {

            [XmlAttribute(AttributeName = "id")]
            public int Id { get; set; }

            [XmlAttribute(AttributeName = "title")]
            public string Title { get; set; }

            [XmlAttribute(AttributeName = "scoreName")]
            public string ScoreName { get; set; }

            /// <summary>
            /// Unlike Title and ScoreName, Description is read from a child element rather than an
            /// attribute. Moving it to an attribute would change the XML this class expects.
            /// </summary>
            [XmlElement(ElementName = "description")]
            public string Description { get; set; }

            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }

            /// <summary>
            /// XmlSerializer parses this attribute as a long, so a value that is not an integer
            /// makes deserialization throw instead of leaving a default.
            /// </summary>
            [XmlAttribute(AttributeName = "expire")]
            public long Expire { get; set; }

            /// <summary>
            /// This is kept as a plain string, so no date parsing or validation happens during
            /// deserialization.
            /// </summary>
            [XmlElement(ElementName = "last_update")]
            public string LastUpdate { get; set; }

            [XmlElement(ElementName = "rating_items")]
            public RatingItems Items { get; set; }

            [XmlElement(ElementName = "rating_url")]
            public string RatingUrl { get; set; }
        }

        [XmlRoot(ElementName = "rating_items")]
        public class RatingItems
        {

            [XmlElement(ElementName = "item")]
            public List<Item> Items { get; set; }


            [XmlAttribute(AttributeName = "type")]
            public string Type { get; set; }
        }

        [XmlRoot(ElementName = "item")]
        public class Item
        {

            [XmlElement(ElementName = "title")]
            public string Title { get; set; }


            [XmlElement(ElementName = "clan")]
            public string Clan { get; set; }


            [XmlElement(ElementName = "nick")]
            public string Nick { get; set; }


            [XmlElement(ElementName = "rank")]
            public Rank Rank { get; set; }


            [XmlAttribute(AttributeName = "level")]
            public int Level { get; set; }


            /// <summary>
            /// Uid and Cid are parsed as long, so a non-integer value here fails deserialization in
            /// the same way as Expire.
            /// </summary>
            [XmlAttribute(AttributeName = "uid")]
            public long Uid { get; set; }


            [XmlAttribute(AttributeName = "cid")]
            public long Cid { get; set; }


            [XmlAttribute(AttributeName = "index")]
            public int Index { get; set; }


            [XmlAttribute(AttributeName = "value")]
            public long Value { get; set; }


            [XmlAttribute(AttributeName = "race")]
            public int Race { get; set; }


            [XmlAttribute(AttributeName = "clan_lnk")]
            public string ClanLink { get; set; }


            [XmlAttribute(AttributeName = "clan_ico")]
            public string ClanIcon { get; set; }
        }

        [XmlRoot(ElementName = "rank")]
        public class Rank
        {

            [XmlAttribute(AttributeName = "icon")]
            public string Icon { get; set; }


            /// <summary>
            /// XmlText maps the element's inner text here while Icon comes from the attribute. For
            /// example, &lt;rank icon="a"&gt;b&lt;/rank&gt; gives Icon "a" and Text "b".
            /// </summary>
            [XmlText]
            public string Text { get; set; }
        }

    }
}
