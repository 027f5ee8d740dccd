/*
 * Holds the lot list panel's state: filter values, page data and the lots of the current page. It
 * raises an event when the lots are cleared, a lot is added, page data is set, or clear-filter
 * availability actually changes. The controller writes it on filter input and after each list
 * reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent
{
    internal class AuctionUnifiedContentModel
    {
        private readonly List<AuctionLotModel> lots;
        /// <summary>
        /// A tag is added only once it has been set; unseen tags read as false and do not count as
        /// active.
        /// </summary>
        private readonly Dictionary<ItemTags, bool> rarityFilters;
        private bool isClearFilterAvailable;

        internal event Action OnRemoveAllLots;
        internal event Action OnPageDataChange;
        internal event Action OnClearFiltersAvailabilityChange;
        internal event OnLotAddedDelegate OnLotAdded;
        internal delegate void OnLotAddedDelegate(AuctionLotModel lotModel);

        internal AuctionUnifiedContentTypes Type { get; set; }
        internal int NumberOfPages { get; private set; }
        internal int CurrentPageNumber { get; private set; }
        internal string ItemNameFilterText { get; set; }
        internal int LevelFrom { get; set; }
        internal int LevelTo { get; set; }
        internal int MaximumLevel { get; set; }
        internal List<AuctionUnifiedContentCategoryModel> Categories { get; set; }
        internal bool IsClearFilterAvailable
        {
            get => isClearFilterAvailable;
            set
            {
                // The event fires only on a real change, so recomputing the same availability
                // stays silent.
                if (value != isClearFilterAvailable)
                {
                    isClearFilterAvailable = value;
                    OnClearFiltersAvailabilityChange?.Invoke();
                }
            }
        }

        internal AuctionUnifiedContentModel()
        {
            lots = new List<AuctionLotModel>();
            rarityFilters = new Dictionary<ItemTags, bool>();
        }

        internal void RemoveAllLots()
        {
            lots.Clear();
            OnRemoveAllLots?.Invoke();
        }

        internal void AddLot(AuctionLotModel lotModel)
        { 
            lots.Add(lotModel);
            OnLotAdded?.Invoke(lotModel);
        }

        internal List<AuctionLotModel> ListLots()
        {
            // Returns a copy, so callers cannot alter the stored lots.
            return lots?.ToList() ?? new List<AuctionLotModel>();
        }

        internal void SetPageData(int numberOfPages, int currentPageNumber)
        {
            // Both values are set before the single event, so listeners see a matching page count
            // and page number.
            NumberOfPages = numberOfPages;
            CurrentPageNumber = currentPageNumber;
            OnPageDataChange?.Invoke();
        }

        internal void SetRarityFilterValue(ItemTags itemTag, bool isSelected)
        {
            // Adds the tag the first time it is set and overwrites its value afterwards.
            if (rarityFilters.Keys.Contains(itemTag))
            {
                rarityFilters[itemTag] = isSelected;
            }
            else
            {
                rarityFilters.Add(itemTag, isSelected);
            }
        }

        internal List<ItemTags> GetActiveRarityFilters()
        {
            return rarityFilters.Where(keyValuePair => keyValuePair.Value).Select(keyValuePair => keyValuePair.Key).ToList();
        }

        internal bool GetRarityFilterValue(ItemTags itemTag)
        {
            rarityFilters.TryGetValue(itemTag, out var value);
            return value;
        }

        internal void ClearRarityFilters()
        {
            // Iterates a snapshot, so writing values does not modify the collection being
            // enumerated. The keys stay, which keeps every tag known but inactive.
            foreach (var keyValuePair in rarityFilters.ToList())
            {
                rarityFilters[keyValuePair.Key] = false;
            }
        }
    }
}
