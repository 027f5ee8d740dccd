using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Common.Data.Item
{
    /// <summary>
    /// This is a struct, so Cooldown is never null; a missing "cooldown" element yields default
    /// fields (Id 0, null strings).
    /// </summary>
    [XmlRoot(ElementName = "cooldown")]
    public struct Cooldown : ICooldownData
    {
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }
        [XmlElement(ElementName = "value")]
        public string Value { get; set; }
        [XmlElement(ElementName = "description")]
        public string Description { get; set; }
    }

    /// <summary> Тэг "arts" - это список "art" </summary>
    [XmlRoot(ElementName = "arts")]
    public class CooldownArticules
    {
        /// <summary>
        /// Each repeated "art" child, with no wrapper, becomes one entry; the list is null when
        /// there are none.
        /// </summary>
        [XmlElement(ElementName = "art")]
        public List<CooldownArticule> List { get; set; }
    }

    /// <summary> Предмет из списка вещей на перезарядку. Текст в нем лежит в title, а не в body </summary>
    [XmlRoot(ElementName = "art")]
    public class CooldownArticule : IItemBrief
    {
        [XmlAttribute(AttributeName = "id")]
        public long ArticuleId { get; set; }
        [XmlAttribute(AttributeName = "color")]
        public string ArticuleColor { get; set; }
        /// <summary>
        /// The display text comes from the "title" child, not from the body.
        /// </summary>
        [XmlElement(ElementName = "title")]
        public string Text { get; set; }
    }
}
