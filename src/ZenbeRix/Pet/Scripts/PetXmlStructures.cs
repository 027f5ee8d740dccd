/*
 * Nested XmlSerializer shapes for the pet reply. PetData is the root: its scalar values are
 * attributes, and it has four child elements, two of which reuse Items. Each list wrapper holds
 * one list of a repeated child element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.Pet.Scripts
{
    /// <summary>
    /// Container for the pet XML shapes (xml/persxml.php?mode=pet): the pet, its worn items, info
    /// rows, spells and the food it can eat.
    /// </summary>
    public class PetXmlStructures
    {
        /// <summary>
        /// Root of the reply; it is nested inside PetXmlStructures, so callers refer to it as
        /// PetXmlStructures.PetData.
        /// </summary>
        [XmlRoot(ElementName = "root")]
        public class PetData
        {
            [XmlAttribute(AttributeName = "id")]
            public long Id { get; set; }

            [XmlAttribute(AttributeName = "level")]
            public int Level { get; set; }

            [XmlAttribute(AttributeName = "name")]
            public string Name { get; set; }

            [XmlAttribute(AttributeName = "avatar")]
            public string Avatar { get; set; }

            /// <summary>
            /// This food attribute is the current value, a number; the food child element further
            /// down is a separate node with the same name.
            /// </summary>
            [XmlAttribute(AttributeName = "food")]
            public int FoodCurrentValue { get; set; }

            [XmlAttribute(AttributeName = "food_max")]
            public int FoodMaxValue { get; set; }

            [XmlAttribute(AttributeName = "energy")]
            public int EnergyCurrentValue { get; set; }

            [XmlAttribute(AttributeName = "energy_max")]
            public int EnergyMaxValue { get; set; }

            [XmlElement(ElementName = "items")]
            public Items Items { get; set; }

            [XmlElement(ElementName = "infos")]
            public Infos Infos { get; set; }

            [XmlElement(ElementName = "spells")]
            public Spells Spells { get; set; }

            /// <summary>
            /// Same Items shape as the worn items, here holding the food the pet can eat, as full
            /// item data.
            /// </summary>
            [XmlElement(ElementName = "food")]
            public Items Food { get; set; }
        }

        /// <summary>
        /// Wrapper used for both the items and the food elements; its list starts empty.
        /// </summary>
        public class Items
        {
            [XmlElement(ElementName = "item")]
            public List<FullItemData> Item { get; set; } = new List<FullItemData>();
        }

        public class Infos
        {
            [XmlElement(ElementName = "info")]
            public List<Info> Info { get; set; } = new List<Info>();
        }

        public class Info
        {
            [XmlAttribute(AttributeName = "key")]
            public string Key { get; set; }

            /// <summary>
            /// Value is read as an integer, while MaxValue is kept as text.
            /// </summary>
            [XmlAttribute(AttributeName = "value")]
            public int Value { get; set; }

            [XmlAttribute(AttributeName = "max_value")]
            public string MaxValue { get; set; }
        }

        public class Spells
        {
            [XmlElement(ElementName = "spell")]
            public List<Spell> Spell { get; set; } = new List<Spell>();
        }

        public class Spell
        {
            /// <summary>
            /// Title and body are child elements, while the mp values and pic are attributes.
            /// </summary>
            [XmlElement(ElementName = "title")]
            public string Title { get; set; }

            [XmlElement(ElementName = "body")]
            public string Body { get; set; }

            [XmlAttribute(AttributeName = "mp1")]
            public int Mp1 { get; set; }

            [XmlAttribute(AttributeName = "mp2")]
            public int Mp2 { get; set; }

            [XmlAttribute(AttributeName = "mp3")]
            public int Mp3 { get; set; }

            [XmlAttribute(AttributeName = "pic")]
            public string Pic { get; set; }
        }
    }
}
