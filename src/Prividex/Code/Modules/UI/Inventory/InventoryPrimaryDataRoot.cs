/*
 * Maps the XML that the backpack matrix request returns for XmlSerializer: a root element with
 * capacity and currency attributes, holding one or more named items groups, each a list of item
 * elements read as PrimaryItemData.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;

namespace Prividex.Code.Modules.UI.Inventory
{
    [XmlRoot(ElementName = "items")]
    public class ItemsCollection
    {
        [XmlElement(ElementName = "item")]
        public List<PrimaryItemData> ItemsDatas { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }

    [XmlRoot(ElementName = "root")]
    public class InventoryPrimaryDataRoot : IInventoryPrimaryData
    {
        [XmlAttribute(AttributeName = "capacity")]
        public int Capacity { get; set; }

        /// <summary>
        /// Summed across all groups on every read rather than read from the XML; XmlSerializer
        /// skips a get-only property like this. It throws if ItemsCollections or any group's list
        /// is null.
        /// </summary>
        public int ItemsCount
        {
            get { return ItemsCollections.Sum(itemsCollection => itemsCollection.ItemsDatas.Count); }
        }

        [XmlElement(ElementName = "items")]
        public List<ItemsCollection> ItemsCollections { get; set; }

        /// <summary>
        /// The currency and price attributes keep the raw attribute text; no number parsing happens
        /// here.
        /// </summary>
        [XmlAttribute(AttributeName = "money")]
        public string Money { get; set; }

        [XmlAttribute(AttributeName = "money_real")]
        public string MoneyReal { get; set; }

        [XmlAttribute(AttributeName = "money_teeth")]
        public string MoneyTeeth { get; set; }

        [XmlAttribute(AttributeName = "art_coin_count")]
        public string ArtCoinCount { get; set; }

        [XmlAttribute(AttributeName = "art_coin_title")]
        public string ArtCoinTitle { get; set; }

        [XmlAttribute(AttributeName = "art_coin_pic")]
        public string ArtCoinPic { get; set; }

        [XmlAttribute(AttributeName = "buy_slot_price")]
        public string BuySlotPrice { get; set; }
    }
}
