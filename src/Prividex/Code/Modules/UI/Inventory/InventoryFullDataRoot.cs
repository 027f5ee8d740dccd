/*
 * XmlSerializer mapping for a full inventory response: a <root> element whose repeated <item>
 * children fill ItemsDatas and whose attributes carry the tab type and currency figures as
 * unparsed strings.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;

namespace Prividex.Code.Modules.UI.Inventory {
[XmlRoot(ElementName = "root")]
public class InventoryFullDataRoot : IInventoryFullDataRoot {
    [XmlElement(ElementName = "item")]
    public List<FullItemData> ItemsDatas { get; set; }

    /// <summary>
    /// Builds a new list on each call, exposing the items through IFullItemData; adding to or
    /// removing from it leaves ItemsDatas unchanged.
    /// </summary>
    public List<IFullItemData> GetItemDatas() => ItemsDatas.Cast<IFullItemData>().ToList();

    // incoming root info
    // like the top panel with currency info
    [XmlAttribute("type")]
    public string Type { get; set; }
    
    /// <summary>
    /// Values stay strings here; any numeric parsing is left to whoever reads them.
    /// </summary>
    [XmlAttribute("money")]
    public string Money { get; set; }
    
    [XmlAttribute("money_real")]
    public string MoneyReal { get; set; }
    
    [XmlAttribute("money_teeth")]
    public string MoneyTeeth { get; set; }
    
    [XmlAttribute("art_coin_id")]
    public string ArtCoinId { get; set; }
    
    [XmlAttribute("art_coin_art_id")]
    public string ArtCoinArtId { get; set; }

    [XmlAttribute("art_coin_pic")]
    public string ArtCoinPic { get; set; }
    
    [XmlAttribute("art_coin_count")]
    public string ArtCoinCount { get; set; }
    
    [XmlAttribute("art_coin_title")]
    public string ArtCoinTitle { get; set; }
}
}
