/*
 * Holds client-side inventory state: the item models, the active tab, the rarity, miscellaneous
 * and name filters, and per-tab fill counts, announcing each change through events.
 * ProcessPrimaryData is a coroutine that rebuilds every item from a primary response and publishes
 * them through AddItems; ProcessFullData then enriches items already present, matched by Id.
 * AddItems and RemoveItem keep TabFullness in step with the list. OnEnable creates the list and
 * dictionary, but both filter tag lists must be assigned from outside before filters are read or
 * changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Structs;
using Prividex.Code.Common.Utils;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory {
internal class InventoryModel : ScriptableObject, IInventoryModel {
    private ItemTags activeTabTag;
    private List<IItemModel> itemsList;
    private string itemNameFilter;
    
    private bool fullDataSet;
    
    internal IItemModelsFactory ItemModelsFactory { get; set; }

    public bool IsPrimaryDataSet { get; private set; }

    public event Action<List<IItemModel>> OnItemsAdded;
    public event Action<IItemModel> OnItemRemoved;
    public event Action OnActiveTabTagChange;
    
    public event Action OnMiscellaneousFilterChange;
    public event Action OnRarityFilterChange;
    public event Action OnSearchValueChange;
    public event Action OnAnyFilterChange;
    public event Action OnFiltersClear;
    
    public event Action OnFullDataChange;
    
    public event Action OnPrimaryDataSet;
    
    public event Action OnBeforePrimaryDataSet;
    
    /// <summary>
    /// Assigned from outside; ClearFilters, IsAnyFilterActive and the Change methods use both lists
    /// without a null check, whereas the Get...Activity methods return false while a list is null.
    /// </summary>
    internal List<ItemTags> MiscellaneousFilterTags { get; set; }
    internal List<ItemTags> RarityFilterTags { get; set; }
    /// <summary>
    /// Per tab, Current counts the held items belonging to it; the second constructor value is the
    /// primary data's Capacity for TabYourItems and 0 for every other tab.
    /// </summary>
    internal Dictionary<ItemTags, CurrentTotalInt> TabFullness { get; private set; }

    public bool IsAnyFilterActive => RarityFilterTags.Any() || MiscellaneousFilterTags.Any() || !string.IsNullOrEmpty(ItemNameFilter);

    /// <summary>
    /// Assigning the current value raises no event; ProcessFullData sets false then true, so
    /// listeners see one event if it was false and two if it was already true.
    /// </summary>
    public bool FullDataSet {
        get => fullDataSet;
        private set {
            if (value == fullDataSet) return;
            fullDataSet = value;
            OnFullDataChange?.Invoke();
        }
    }

    public ItemTags ActiveTabTag {
        get => activeTabTag;
        set {
            if (value == activeTabTag) return;
            activeTabTag = value;
            OnActiveTabTagChange?.Invoke();
        }
    }

    public string ItemNameFilter {
        get => itemNameFilter;
        set {
            // Only a real change fires; null and an empty string differ here, so switching between
            // them still raises both events.
            if (value == itemNameFilter) return;
            itemNameFilter = value;
            OnSearchValueChange?.Invoke();
            OnAnyFilterChange?.Invoke();
        }
    }
    
    protected void OnEnable() {
        itemsList = new List<IItemModel>();
        TabFullness = new Dictionary<ItemTags, CurrentTotalInt>();
    }

    public void ClearFilters() {
        RarityFilterTags.Clear();
        MiscellaneousFilterTags.Clear();
        // Resetting the name filter can already raise OnAnyFilterChange, so that event may fire
        // twice here, and it fires even when no filter was set.
        ItemNameFilter = null;
        OnAnyFilterChange?.Invoke();
        OnFiltersClear?.Invoke();
    }

    public bool GetRarityFilterActivity(ItemTags filterTag) => RarityFilterTags is {} && RarityFilterTags.Contains(filterTag);

    public bool GetMiscellaneousFilterActivity(ItemTags filterTag) => MiscellaneousFilterTags is {} && MiscellaneousFilterTags.Contains(filterTag);

    public IEnumerator ProcessPrimaryData(InventoryPrimaryDataRoot primaryData) {
        // State is cleared before OnBeforePrimaryDataSet fires, so its listeners already see an
        // empty model.
        itemsList.Clear();
        TabFullness.Clear();
        
        OnBeforePrimaryDataSet?.Invoke();
        IsPrimaryDataSet = false;
        // New items collect here and reach itemsList only at the end, so during the yields below
        // the model stays empty and IsPrimaryDataSet is false.
        var rawItems = new List<IItemModel>();
        var itemsCollections = primaryData.ItemsCollections;

        var startTime = Time.realtimeSinceStartup;
        var totalCount = 0;
        
        for (int i = 0, l = itemsCollections.Count; i < l; i++) {
            var itemsCollection = itemsCollections[i];
            var tabTag = ItemTagsConverter.TabStringToTabTag(itemsCollection.Name);
            var itemDatas = itemsCollection.ItemsDatas;
            for (int ii = 0, ll = itemDatas.Count; ii < ll; ii++) {
                var itemData = itemDatas[ii];
                var newItem = ItemModelsFactory.ProduceEmptyModel();
                newItem.PopulateFromPrimaryData(itemData);
                // SortNumber runs across all tabs: with 3 items in the first collection and 2 in
                // the second, the second tab's items get 3 and 4.
                newItem.SortNumber = totalCount++;
                newItem.Tab = tabTag;
                newItem.AddTag(tabTag);
                newItem.AddTag(ItemTags.RARITY_ALL);
                rawItems.Add(newItem);

                // After more than 1/6 second (about 167 ms) of work the coroutine yields one frame
                // and restarts the timer, spreading a large inventory over several frames.
                float elapsed = Time.realtimeSinceStartup - startTime;
                if (elapsed > 1.0f / 6f)
                {
                    yield return null;
                    startTime = Time.realtimeSinceStartup;
                }
            }
            
            // Each tab starts at Current 0 and AddItems counts its items in; Dictionary.Add throws
            // if two collections convert to the same tab tag.
            TabFullness.Add(tabTag, new CurrentTotalInt(0, tabTag == ItemTags.TabYourItems ? primaryData.Capacity : 0));
        }
        
        AddItems(rawItems);
        IsPrimaryDataSet = true;
        OnPrimaryDataSet?.Invoke();
    }

    public void AddItems(List<IItemModel> itemModels) {
        foreach (var itemModel in itemModels) {
            if (!itemModel.CheckTag(ItemTags.OwnerInventory)) itemModel.AddTag(ItemTags.OwnerInventory);
            itemsList.Add(itemModel);
            if (TabFullness.ContainsKey(itemModel.Tab)) {
                // The count is read, incremented and stored back into the dictionary; an item
                // whose tab is not tracked is still added but not counted.
                var tabFullness = TabFullness[itemModel.Tab];
                tabFullness.Current++;
                TabFullness[itemModel.Tab] = tabFullness;
            }
                
        }
        OnItemsAdded?.Invoke(itemModels);
    }
    
    public void ProcessFullData(InventoryFullDataRoot fullData) {
        FullDataSet = false;
        var itemFullDatas = fullData.ItemsDatas;
        foreach (var itemData in itemFullDatas) {
            // Linear search by Id over itemsList; full data for an item no longer held is logged
            // and skipped.
            var foundItemModel = itemsList.Find(model => model.Id == itemData.Id);
            if (foundItemModel is {}) {
                foundItemModel.PopulateFromFullData(itemData);
                foundItemModel.CanBeUnequipped = false;
            } else {
                Debug.LogError($"Cannot process supplementary data for item with title '{itemData.Title}' because it currently does not exist in the inventory, sorry. Maybe it got removed after the data request issuance but before data arrival? This is not fatal, but please observe the Inventory and make sure it is allright.");
            }
        }
        FullDataSet = true;
    }

    public IItemModel GetItemWithId(long id) => itemsList.Find(model => model.Id == id);

    public List<IItemModel> GetAllItems() => GetItemsWithTags();

    public List<IItemModel> GetItemsWithTags(params ItemTags[] tags) {
        // With no tags this returns a copy of all items; with tags it concatenates per-tag
        // matches, so an item carrying two of the given tags appears twice.
        if (!tags.Any()) return itemsList.ToList();
        var result = new List<IItemModel>();
        foreach (var tag in tags) {
            result.AddRange(itemsList.FindAll(itemModel => itemModel.CheckTag(tag)));
        }
        return result;
    }

    /// <summary>
    /// Events fire only when membership changes: activating a tag already present, or deactivating
    /// an absent one, does nothing; the rarity method below follows the same rule.
    /// </summary>
    public void ChangeMiscellaneousFilterActivity(ItemTags filterTag, bool isActive) {
        if (MiscellaneousFilterTags.Contains(filterTag) && !isActive) {
            MiscellaneousFilterTags.Remove(filterTag);
            OnMiscellaneousFilterChange?.Invoke();
            OnAnyFilterChange?.Invoke();
        } else if (!MiscellaneousFilterTags.Contains(filterTag) & isActive) {
            MiscellaneousFilterTags.Add(filterTag);
            OnMiscellaneousFilterChange?.Invoke();
            OnAnyFilterChange?.Invoke();
        }
    }

    public void ChangeRarityFilterActivity(ItemTags filterTag, bool isActive) {
        if (RarityFilterTags.Contains(filterTag) && !isActive) {
            RarityFilterTags.Remove(filterTag);
            OnRarityFilterChange?.Invoke();
            OnAnyFilterChange?.Invoke();
        } else if (!RarityFilterTags.Contains(filterTag) & isActive) {
            RarityFilterTags.Add(filterTag);
            OnRarityFilterChange?.Invoke();
            OnAnyFilterChange?.Invoke();
        }
    }

    public void RemoveItem(IItemModel itemModel) {
        itemsList.Remove(itemModel);
        if (TabFullness.ContainsKey(itemModel.Tab)) {
            var tabFullness = TabFullness[itemModel.Tab];
            tabFullness.Current--;
            TabFullness[itemModel.Tab] = tabFullness;
        }
        OnItemRemoved?.Invoke(itemModel);
    }
}
}
