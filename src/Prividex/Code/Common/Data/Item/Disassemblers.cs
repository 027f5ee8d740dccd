/*
 * Maps a disassemblers XML element to a list of Dismantler entries. Each entry takes an item id
 * and colour from its attributes and its display text from the element's own text content.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "disassemblers")]
    public class Disassemblers
    {
        [XmlElement(ElementName = "disassembler")]
        public List<Dismantler> DisassemblersList { get; set; }
    }

    [XmlRoot(ElementName = "disassembler")]
    public class Dismantler : IItemBrief
    {
        [XmlAttribute(AttributeName = "art_id")]
        public long ArticuleId { get; set; }
        [XmlAttribute(AttributeName = "art_color")]
        public string ArticuleColor { get; set; }
        [XmlText]
        public string Text { get; set; }
    }
}
