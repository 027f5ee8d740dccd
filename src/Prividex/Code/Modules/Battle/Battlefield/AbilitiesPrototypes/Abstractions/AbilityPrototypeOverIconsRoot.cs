/*
 * Wraps the "overicons" element so that its repeated "icon" children load into one list, in
 * document order.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions
{
    [XmlRoot(ElementName = "overicons")]
    public class AbilityPrototypeOverIconsRoot
    {
        [XmlElement(ElementName = "icon")]
        public List<AbilityPrototypeOverIconData> OverIconsList { get; set; }
    }
}
