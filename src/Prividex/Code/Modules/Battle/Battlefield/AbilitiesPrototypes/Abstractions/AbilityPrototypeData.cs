/*
 * Describes one ability prototype as XmlSerializer reads it: id, icon and dont_log come from
 * attributes, while title, description and overicons come from child elements.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions
{
    [XmlRoot(ElementName = "abi")]
    public class AbilityPrototypeData
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlElement(ElementName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// A missing id attribute leaves the default 0.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public int Id { get; set; }

        [XmlAttribute(AttributeName = "icon")]
        public string ImageName { get; set; }

        [XmlAttribute(AttributeName = "dont_log")]
        public int DontLog { get; set; }

        /// <summary>
        /// Stays null when the record has no overicons child.
        /// </summary>
        [XmlElement(ElementName = "overicons")]
        public AbilityPrototypeOverIconsRoot OverIcons { get; set; }
    }
}
