/*
 * Describes an XML document whose root element is named "root": repeated "item" elements become
 * the Items list, and the "type" and "iconspath" attributes fill the two string properties.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Data.Item;


namespace VelroLix.TempEffects
{
    [XmlRoot(ElementName = "root")]
    public class TempEffectsRoot : PriceAttributes2
    {
        [XmlElement(ElementName = "item")]
        public List<FullItemData> Items { get; set; }

        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "iconspath")]
        public string Iconspath { get; set; }
    }
}
