/*
 * Deserializes a root element whose repeated item children become the FullItemData array in
 * ItemsDatas.
 */
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data {
    [XmlRoot(ElementName = "root")]
    public class PlayerItemsDataRoot {
        
        [XmlElement(ElementName = "item")]
        public FullItemData[] ItemsDatas {
            get;
            set;
        }
    }
}
