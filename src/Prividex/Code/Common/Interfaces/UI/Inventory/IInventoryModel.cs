/*
 * Inventory model holding item models and the filter state applied to them: rarity and
 * miscellaneous filters keyed by ItemTags, a name search string and the active tab tag. Adding and
 * removing items pair with OnItemsAdded and OnItemRemoved. Each filter has its own change event,
 * alongside OnAnyFilterChange and OnFiltersClear. Data is tracked in two stages, by
 * IsPrimaryDataSet with OnPrimaryDataSet and by FullDataSet with OnFullDataChange.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryModel
    {
        List<IItemModel> GetAllItems();
    
        void RemoveItem(IItemModel itemModel);
    
        /// <summary>
        /// Takes a whole list at once, matching OnItemsAdded, which also passes a list rather than
        /// a single item.
        /// </summary>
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

        event Action<List<IItemModel>> OnItemsAdded;
        
        event Action<IItemModel> OnItemRemoved;

        bool IsPrimaryDataSet { get; }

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
