/*
 * Gives XmlSerializer the shape of a document whose "root" element holds ability prototype
 * records.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions
{
    [XmlRoot(ElementName = "root")]
    public class AbilitiesPrototypesDatasRoot
    {
        /// <summary>
        /// Each "abi" child element becomes one list entry.
        /// </summary>
        [XmlElement(ElementName = "abi")]
        public List<AbilityPrototypeData> AbilitiesPrototypesDatas { get; set; }
    }
}
