/*
 * Holds the state of one auction or Birja content list: its lots, page counters, search and level
 * filters, rarity filter selections and category tree. Views subscribe to its events. Adding or
 * clearing lots, setting page data and flipping either of the two flag properties raise events.
 * Rarity filters and the plain settable properties change silently, so views read them when they
 * next refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent {
    internal class AuctionUnifiedContentModel {
        /// <summary>
        /// Raised by AddLot with the lot just appended, after it is already in the list.
        /// </summary>
        internal delegate void OnLotAddedDelegate(AuctionLotModel lotModel);

        private readonly List<AuctionLotModel> lots;
        /// <summary>
        /// Maps each rarity tag ever set to its selection; clearing keeps the keys and sets their
        /// values to false.
        /// </summary>
        private readonly Dictionary<ItemTags, bool> rarityFilters;
        private bool isAnyFilterActive;
        private bool birjaNewEntrySearchCriteriaUnspecified;

        internal event Action OnRemoveAllLots;
        internal event OnLotAddedDelegate OnLotAdded;
        internal event Action OnPageDataChange;
        internal event Action OnAllFiltersClearChange;
        internal event Action OnNewBirjaEntrySearchCriteriaSpecificationChange;

        internal AuctionUnifiedContentTypes Type { get; set; }
        internal int NumberOfPages { get; private set; }
        internal int CurrentPageNumber { get; private set; }
        internal string ItemNameFilterText { get; set; }
        internal int LevelFrom { get; set; }
        internal int LevelTo { get; set; }
        internal int MaximumLevel { get; set; }
        internal bool BirjaInStockFilter { get; set; }
        internal List<AuctionCategoryModel> Categories { get; set; }
        
        /// <summary>
        /// Raises OnAllFiltersClearChange only when the value actually flips, so writing the same
        /// value again causes no view refresh.
        /// </summary>
        internal bool IsAnyFilterActive {
            get => isAnyFilterActive;
            set {
                if (value == isAnyFilterActive) {
                    return;
                }
                
                isAnyFilterActive = value;
                OnAllFiltersClearChange?.Invoke();
            }
        }

        /// <summary>
        /// Same change-only rule as IsAnyFilterActive, here raising
        /// OnNewBirjaEntrySearchCriteriaSpecificationChange.
        /// </summary>
        public bool BirjaNewEntrySearchCriteriaUnspecified {
            get => birjaNewEntrySearchCriteriaUnspecified;
            set {
                if (value == birjaNewEntrySearchCriteriaUnspecified) {
                    return;
                }
                
                birjaNewEntrySearchCriteriaUnspecified = value;
                OnNewBirjaEntrySearchCriteriaSpecificationChange?.Invoke();
            }
        }

        internal AuctionUnifiedContentModel() {
            lots = new List<AuctionLotModel>();
            rarityFilters = new Dictionary<ItemTags, bool>();
        }

        internal void RemoveAllLots() {
            lots.Clear();
            OnRemoveAllLots?.Invoke();
        }
        
        internal void AddLot(AuctionLotModel lotModel) {
            lots.Add(lotModel);
            OnLotAdded?.Invoke(lotModel);
        }
        
        /// <summary>
        /// Returns a copy, so a caller can iterate it while AddLot or RemoveAllLots change the
        /// list.
        /// </summary>
        internal List<AuctionLotModel> ListLots() => lots?.ToList() ?? new List<AuctionLotModel>();
        
        /// <summary>
        /// Raises OnPageDataChange on every call, even when both values are unchanged; the values
        /// are stored exactly as given.
        /// </summary>
        internal void SetPageData(int numberOfPages, int currentPageNumber) {
            NumberOfPages = numberOfPages;
            CurrentPageNumber = currentPageNumber;
            OnPageDataChange?.Invoke();
        }

        /// <summary>
        /// Adds the tag on first use and overwrites its value afterwards; no event is raised.
        /// </summary>
        internal void SetRarityFilterValue(ItemTags itemTag, bool isSelected) {
            if (rarityFilters.Keys.Contains(itemTag)) {
                rarityFilters[itemTag] = isSelected;
            }
            else {
                rarityFilters.Add(itemTag, isSelected);
            }
        }

        internal List<ItemTags> GetActiveRarityFilters() {
            return rarityFilters
                .Where(keyValuePair => keyValuePair.Value)
                .Select(keyValuePair => keyValuePair.Key)
                .ToList();
        }

        /// <summary>
        /// A tag that was never set reads as false, through TryGetValue's default.
        /// </summary>
        internal bool GetRarityFilterValue(ItemTags itemTag) {
            rarityFilters.TryGetValue(itemTag, out bool overrideRarityFilter);
            return overrideRarityFilter;
        }

        /// <summary>
        /// Walks a snapshot so writes inside the loop never touch the collection being enumerated;
        /// afterwards GetActiveRarityFilters returns an empty list, but the keys stay.
        /// </summary>
        internal void ClearRarityFilters() {
            foreach (KeyValuePair<ItemTags, bool> keyValuePair in rarityFilters.ToList()) {
                rarityFilters[keyValuePair.Key] = false;
            }
        }
    }
}
