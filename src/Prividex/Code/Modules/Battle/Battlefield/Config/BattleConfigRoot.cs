/*
 * Maps the battle config XML: a root holding repeated chips elements, each with an id attribute
 * and repeated chip elements that carry manaType and file attributes.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Config
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlRoot("chip")]
    public struct Chip
    {
        /// <summary>
        /// Also used as the index of this chip's sprite within its set's list.
        /// </summary>
        [XmlAttribute("manaType")]
        public byte ManaType { get; set; }

        [XmlAttribute("file")]
        public string File { get; set; }
    }


    [XmlRoot("chips")]
    public struct ChipSet
    {
        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlElement("chip")]
        public List<Chip> Chips { get; set; }
    }

    [XmlRoot("root")]
    public struct BattleConfigRoot
    {
        [XmlElement("chips")]
        public List<ChipSet> ChipSets { get; set; }
    }
}
