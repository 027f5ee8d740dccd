/*
 * Deserialization target for an XML document whose root element is named root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Prototypes.Abstractions
{
    [XmlRoot(ElementName = "root")]
    public class PrototypesDataRoot
    {
        /// <summary>
        /// With XmlElement on the list, each locobot element sits directly under root, with no
        /// wrapping element, and is read into one list entry.
        /// </summary>
        [XmlElement(ElementName = "locobot")]
        public List<LocobotActorPrototypeData> LocobotsActorsPrototypesDatas { get; set; }
    }
}
