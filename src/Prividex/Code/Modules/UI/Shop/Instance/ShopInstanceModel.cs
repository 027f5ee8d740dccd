/*
 * Holds the state of one shop screen as a Unity ScriptableObject: filter settings, clan money, the
 * applied discount, the tab list and the items the player can pay with. Each settable property
 * compares the new value with the stored one and raises its event only when the value actually
 * changes. Tab events are passed on to this model's subscribers together with the tab that raised
 * them. The rarity map is created in OnEnable, so the rarity methods work only after Unity has
 * enabled the asset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.Shop.ShopDiscountChoice;
using Prividex.Code.Modules.UI.Shop.Tabs;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Shop.Instance
{
  internal class ShopInstanceModel : ScriptableObject
  {
    private bool                          priceFilterValue;
    private bool                          levelFilterValue;
    private string                        searchFilterValue;
    private bool                          useClanMoneyFilterValue;
    private long                          clanCoins;
    private decimal                       clanPremiums;
    private ShopDiscountModel             appliedDiscount;
    private List<ShopTabModel>            tabs;
    private List<IItemModel>              payItems;
    /// <summary>
    /// A tag missing from this map counts as not selected, because TryGetValue leaves the bool at
    /// its default of false.
    /// </summary>
    private Dictionary<ItemTags, bool>    rarityFilters;
    private bool                          isPayItemsOpen;

    internal event Action<ShopTabModel> OnTabNewItemsList;
    internal event Action<ShopTabModel> OnTabNewDiscountsList;
    internal event Action                OnFiltersChange;
    internal event Action                OnClanMoneyChange;
    internal event Action                OnAppliedDiscountChange;
    internal event Action                OnPayItemsSet;
    internal event Action                OnPayItemsStateChange;

    internal ShopModes ShopMode { get; set; }
    internal string    Title    { get; set; }

    internal bool AllowClanPurchases { get; set; }

    internal string DiscountImagesPath { get; set; }

    internal bool PriceFilterValue
    {
      get => priceFilterValue;
      set
      {
        if (priceFilterValue == value)
          return;
        priceFilterValue = value;
        OnFiltersChange?.Invoke();
      }
    }

    internal bool LevelFilterValue
    {
      get => levelFilterValue;
      set
      {
        if (levelFilterValue == value)
          return;
        levelFilterValue = value;
        OnFiltersChange?.Invoke();
      }
    }

    internal string SearchFilterValue
    {
      get => searchFilterValue;
      set
      {
        if (searchFilterValue == value)
          return;
        searchFilterValue = value;
        OnFiltersChange?.Invoke();
      }
    }

    internal bool UseClanMoneyFilterValue
    {
      get => useClanMoneyFilterValue;
      set
      {
        if (useClanMoneyFilterValue == value)
          return;
        useClanMoneyFilterValue = value;
        OnFiltersChange?.Invoke();
      }
    }

    internal long ClanCoins
    {
      get => clanCoins;
      set
      {
        if (clanCoins == value)
          return;
        clanCoins = value;
        OnClanMoneyChange?.Invoke();
      }
    }

    internal decimal ClanPremiums
    {
      get => clanPremiums;
      set
      {
        if (clanPremiums == value)
          return;
        clanPremiums = value;
        OnClanMoneyChange?.Invoke();
      }
    }

    internal ShopDiscountModel AppliedDiscount
    {
      get => appliedDiscount;
      set
      {
        if (appliedDiscount == value)
          return;
        appliedDiscount = value;
        OnAppliedDiscountChange?.Invoke();
      }
    }

    internal List<IItemModel> PayItems
    {
      // Returns a new copy each time, so callers cannot change the stored list; it returns null
      // until pay items are set.
      get => payItems?.ToList();
      private set
      {
        // This compares list references, so passing the same list instance does nothing, but a
        // different list with the same contents still raises OnPayItemsSet.
        if(value == payItems)
          return;
        payItems = value;
        OnPayItemsSet?.Invoke();
      }
    }

    public bool IsPayItemsOpen
    {
      get => isPayItemsOpen;
      set
      {
        if(value == isPayItemsOpen)
          return;
        isPayItemsOpen = value;
        OnPayItemsStateChange?.Invoke();
      }
    }

    private void OnEnable()
    {
      rarityFilters = new Dictionary<ItemTags, bool>();
    }

    internal void SetRarityFilterValue(ItemTags itemTag, bool isSelected)
    {
      // Setting an existing tag to its current value raises nothing, but a tag seen for the first
      // time raises OnFiltersChange even when isSelected is false.
      if (rarityFilters.Keys.Contains(itemTag))
      {
        if (rarityFilters[itemTag] == isSelected)
          return;
        rarityFilters[itemTag] = isSelected;
        OnFiltersChange?.Invoke();
      }
      else
      {
        rarityFilters.Add(itemTag, isSelected);
        OnFiltersChange?.Invoke();
      }
    }

    internal bool GetRarityFilterValue(ItemTags itemTag)
    {
      rarityFilters.TryGetValue(itemTag, out var isSelected);
      return isSelected;
    }

    internal List<ItemTags> GetActiveRarityFilters()
    {
      // Only tags stored as true are returned; for example, {Rare: true, Epic: false} gives
      // [Rare].
      var selectedFilters = rarityFilters
        .Where(pair => pair.Value)
        .Select(pair => pair.Key);
      return selectedFilters.ToList();
    }

    /// <summary>
    /// The fields are written directly rather than through the setters, so a single OnFiltersChange
    /// is raised at the end, and it is raised even when every flag is false.
    /// </summary>
    internal void ClearFilters(bool clearPriceFilter, bool clearLevelFilter, bool clearSearchFilter,
      bool clearUseClanMoneyFilter, bool clearRarityFilter)
    {
      if (clearPriceFilter)
        priceFilterValue = false;
      if (clearLevelFilter)
        levelFilterValue = false;
      if (clearSearchFilter)
        searchFilterValue = null;
      if (clearUseClanMoneyFilter)
        useClanMoneyFilterValue = false;
      if (clearRarityFilter)
        rarityFilters.Clear();
      
      OnFiltersChange?.Invoke();
    }

    /// <summary>
    /// Returns a copy of the tabs; ToList throws if SetTabsList has not been called yet.
    /// </summary>
    internal IEnumerable<ShopTabModel> GetTabsList() =>
      tabs.ToList();

    internal void SetTabsList(List<ShopTabModel> newList)
    {
      tabs = newList;
      foreach (var tab in tabs)
      {
        // Each lambda captures its own loop variable, so the event it passes on names the tab that
        // raised it.
        tab.OnNewItemsList += () => { OnTabNewItemsList?.Invoke(tab); };
        tab.OnNewDiscountsList += () => { OnTabNewDiscountsList?.Invoke(tab); };
      }
    }

    internal void SetPayItems(List<IItemModel> payItemModels)
    {
      PayItems = payItemModels;
    }
    
    internal bool HaveSufficientBadges(IEnumerable<IBadgeData> neededBadges)
    {
      foreach (var neededBadge in neededBadges)
      {
        // Adds up the Amount of every pay item whose ArticuleId matches this badge's Articule, or
        // uses 0 when no pay items are set; for example, amounts 3 and 4 against a BadgePrice of 8
        // give 7, so the method returns false.
        var schummaryAmount = PayItems?
          .FindAll(model => model.ArticuleId == neededBadge.Articule)
          .Sum(model => model.Amount) ?? 0;
        if(schummaryAmount < neededBadge.BadgePrice)
          return false;
      }
      // An empty set of needed badges reaches this line straight away and counts as sufficient.
      return true;
    }
  }
}
