/*
 * Builds one bank chest's description from an XML element: its id, title, cell count, owning clan
 * id, whether clan deposits are allowed, and the items it holds, each item read through XML
 * serialization.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankChestData
    {
        public BankChestData()
        {
        }

        /// <summary>
        /// The "id", "title", "cell_count", "clan_safe" and "clan_allow" attributes and the "items"
        /// child are all required; a missing one or a malformed number makes construction throw.
        /// </summary>
        public BankChestData(XElement chestData)
        {
            Id = int.Parse(chestData.Attribute("id").Value);
            Title = chestData.Attribute("title").Value;
            CellsNumber = int.Parse(chestData.Attribute("cell_count").Value);
            OwnerClanId = long.Parse(chestData.Attribute("clan_safe").Value);
            // "clan_allow" is read as a byte, so "0" gives false and "1" or any other value up to
            // 255 gives true.
            PutIntoClanChestAllowed = System.Convert.ToBoolean(byte.Parse(chestData.Attribute("clan_allow").Value));
            Items = new List<PrimaryItemData>();
            XElement itemsElement = chestData.Element("items");
            // An "items" element with no "item" children leaves Items as an empty list rather than
            // null.
            foreach (XElement itemElement in itemsElement.Elements("item"))
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(PrimaryItemData));
                PrimaryItemData item = (PrimaryItemData) mySerializer.Deserialize(itemElement.CreateReader());
                Items.Add(item);
            }
        }

        internal int Id { get; set; }
        internal string Title { get; set; }
        internal int CellsNumber { get; set; }
        internal long OwnerClanId { get; set; }
        internal bool PutIntoClanChestAllowed { get; set; }
        internal List<PrimaryItemData> Items { get; set; }
    }
}
