/*
 * Maps one locobot XML element to an object: its id attribute becomes TypeId, and its title child
 * element becomes Title.
 */
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Prototypes.Abstractions
{
    [XmlRoot(ElementName = "locobot")]
    public class LocobotActorPrototypeData
    {
        [XmlElement(ElementName = "title")]
        public string Title { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public int TypeId { get; set; }
    }
}
