/*
 * Turns item ids into item models in two ways. Articule ids are answered from an in-memory cache
 * or from xml/artxml.php, and every fetched answer refreshes that cache. Player item ids are
 * loaded through the inventory data transceiver and are not cached. The models always come from
 * the item models factory. On failure the error is only logged and the handler is not called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// Item models by articule (xml/artxml.php, the ids posted as art_arr; answers are kept by
    /// articule id until a caller marks them dirty) or by the player's item ids (the inventory's
    /// arbitrary items).
    /// </summary>
    class ItemsInfoProvider : MonoBehaviour, IItemsInfoProvider
    {
        /// <summary>
        /// Entries are added or overwritten by each fetch and never removed.
        /// </summary>
        private readonly Dictionary<long, IFullItemData> articules = new Dictionary<long, IFullItemData>();

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        public void FetchItemModelsForItemArticuleIds(long[] articuleIds, Action<List<IItemModel>> handler, bool cacheDirty = false)
        {
            var itemModelsFactory = MainConvergence.Ask<IItemModelsFactory>();
            // The cache is used only if every id is present. For example, with ids 3 and 7 and
            // only 3 cached, both are requested again as "3,7".
            if (!cacheDirty && articuleIds.All(articules.ContainsKey))
            {
                handler(itemModelsFactory.ProduceModelsByItemsDatas(articuleIds.Select(id => articules[id])));
                return;
            }
            var formData = new Dictionary<string, string> { { "art_arr", string.Join(",", articuleIds) } };
            MainConvergence.Ask<IXmlLoader>().FetchAsync(MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "xml/artxml.php", formData,
                xDocument =>
                {
                    var itemDatas = XmlSerialization.Deserialize<ItemsDatasWithRootRootTag>(xDocument.Root).GetItemDatas();
                    // Stored under each returned item's own ArticuleId. Ids the answer leaves out
                    // keep any older entry.
                    itemDatas.ForEach(itemData => articules[itemData.ArticuleId] = itemData);
                    // On this path the models follow the answer's order; the cached path follows
                    // the order of the ids asked for.
                    handler(itemModelsFactory.ProduceModelsByItemsDatas(itemDatas));
                },
                error => Debug.LogError($"Articules {string.Join(",", articuleIds)} failed to load, sorry. Error: {error}"));
        }

        public void FetchInventoryItemModelsForItemIds(long[] itemIds, Action<List<IItemModel>> handler)
        {
            // Always a fresh load with no caching. Failures reach Debug.LogError and the handler
            // is not called.
            MainConvergence.Ask<IInventoryDataTransceiver>().LoadArbitraryItems(itemIds,
                fullData => handler(MainConvergence.Ask<IItemModelsFactory>().ProduceModelsByItemsDatas(fullData.GetItemDatas())),
                Debug.LogError);
        }
    }
}
