/*
 * Holds one over-icon of an ability: the url attribute gives the image name, and the element's
 * text becomes its description.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions
{
    [XmlRoot(ElementName = "icon")]
    public class AbilityPrototypeOverIconData
    {
        [XmlAttribute(AttributeName = "url")]
        public string ImageName { get; set; }

        [XmlText]
        public string Description { get; set; }
    }
}
