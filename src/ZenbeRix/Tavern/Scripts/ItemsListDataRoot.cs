/*
 * Describes an item list reply for XmlSerializer, with an error attribute on root and repeated
 * item elements read as FullItemData.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace ZenbeRix.Tavern.Scripts
{
    [XmlRoot(ElementName = "root")]
    public class ItemsListDataRoot
    {
        [XmlAttribute(AttributeName = "error")]
        public string Error { get; set; }

        [XmlElement(ElementName = "item")]
        public List<FullItemData> ItemsCollection { get; set; }
    }
}
