/*
 * Holds inventory items along with the active tab, the rarity and miscellaneous tag filters and a
 * name filter. It raises events when items are added or removed, when filters change or are
 * cleared, and when primary or full data arrives.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;

namespace Prividex.Code.Modules.UI.Inventory.Abstractions {
    public interface IInventoryModel {
        List<IItemModel> GetAllItems();

        void RemoveItem(IItemModel itemModel);
        void AddItems(List<IItemModel> itemModels);

        bool FullDataSet { get; }

        event Action OnActiveTabTagChange;
        event Action OnMiscellaneousFilterChange;
        event Action OnRarityFilterChange;
        event Action OnSearchValueChange;
        event Action OnAnyFilterChange;
        event Action OnFiltersClear;
        event Action OnPrimaryDataSet;
        event Action OnFullDataChange;
        
        /// <summary>
        /// Added items arrive as one list per event, while each removal reports a single item.
        /// </summary>
        event Action<List<IItemModel>> OnItemsAdded;
        event Action<IItemModel> OnItemRemoved;

        bool IsPrimaryDataSet { get; }
        /// <summary>
        /// Filters are toggled per ItemTags value, and rarity and miscellaneous tags are held
        /// apart.
        /// </summary>
        bool GetRarityFilterActivity(ItemTags filterTag);
        bool GetMiscellaneousFilterActivity(ItemTags filterTag);
        void ChangeRarityFilterActivity(ItemTags filterTag, bool isActive);
        void ChangeMiscellaneousFilterActivity(ItemTags filterTag, bool isActive);
        string ItemNameFilter { get; set; }
        void ClearFilters();
        ItemTags ActiveTabTag { get; set; }
        bool IsAnyFilterActive { get; }
    }
}
