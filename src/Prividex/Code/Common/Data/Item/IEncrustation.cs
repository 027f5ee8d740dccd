/*
 * Two XML-mapped structs that XmlSerializer can fill from the "inc" and "ingr" elements. Each
 * property takes the attribute named in its XmlAttribute, and the element's inner text goes to
 * Text. Inc implements IItemEncrustationData, so item UI code can use it through that interface.
 */
using System;
using System.Xml.Serialization;

using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Data.Item
{
    [XmlRoot(ElementName = "inc")]
    public struct Inc : IItemEncrustationData
    {
        [XmlAttribute(AttributeName = "slot")]
        public string Slot
        { get; set; }

        [XmlAttribute(AttributeName = "img")]
        public string FrontImageName
        { get; set; }

        [XmlAttribute(AttributeName = "img_unity")]
        public string FrontImageNameUnity
        { get; set; }

        [XmlAttribute(AttributeName = "img_back")]
        public string BackImageName
        { get; set; }

        /// <summary>
        /// Read as an int, so deserialization fails if the attribute holds a value that does not
        /// parse as an integer.
        /// </summary>
        [XmlAttribute(AttributeName = "slot_type")]
        public int SlotType
        { get; set; }

        [XmlAttribute(AttributeName = "stone_expire")]
        public string StoneExpire
        { get; set; }

        /// <summary>
        /// A 64-bit integer, so large identifiers parse without overflow.
        /// </summary>
        [XmlAttribute(AttributeName = "inc_art_id")]
        public Int64 IncArtId
        { get; set; }

        [XmlText]
        public string Text
        { get; set; }
    }

    [XmlRoot(ElementName = "ingr")]
    public struct Ingr
    {
        /// <summary>
        /// Kept as a string and never parsed here, so any text is accepted.
        /// </summary>
        [XmlAttribute(AttributeName = "cnt")]
        public string Cnt{ get; set; }

        [XmlAttribute(AttributeName = "color")]
        public string Color{ get; set; }

        [XmlText]
        public string Text{ get; set; }
    }
}
