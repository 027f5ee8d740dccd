/*
 * Holds the serialized scene references for the unified auction and exchange content and exposes
 * them as read-only properties. It groups the two content lists, the category tree container and
 * nesting config, the lot prefab and container, and the refresh, search, rarity, level and sort
 * controls. The exchange-only in-stock toggle, message and filters are grouped separately. It
 * holds no logic beyond these references.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent
{
    internal class AuctionUnifiedContentBindinds : MonoBehaviour
    {
        [SerializeField] private List<GameObject> auctionContents;
        [SerializeField] private List<GameObject> birjaContents;
        [SerializeField] private GameObject categoriesContainer;
        [SerializeField] private AuctionCategoriesNestingConfig categoriesNestingConfig;
        [SerializeField] private GameObject lotPrefab;
        [SerializeField] private GameObject lotsContainer;
        [SerializeField] private Button refreshButton;
        [SerializeField] private Button clearFiltersButton;
        [SerializeField] private TMP_InputField searchInput;
        [SerializeField] private List< Toggle> rarityFilterToggles;
        [SerializeField] private NumericStepper levelFrom;
        [SerializeField] private NumericStepper levelTo;
        [SerializeField] private Toggle sortOnTimeToggle;
        [SerializeField] private Toggle sortOnPriceToggle;
        [SerializeField] private Toggle birjaInStockToggle;
        [SerializeField] private GameObject birjaNewEntrySearchCriteriaMessage;
        [SerializeField] private GameObject birjaFilters;

        /// <summary>
        /// These lists are returned as the serialized instances, so changes a caller makes to them
        /// show up here.
        /// </summary>
        internal List<GameObject> AuctionContents => auctionContents;
        internal List<GameObject> BirjaContents => birjaContents;
        internal GameObject CategoriesContainer => categoriesContainer;
        internal AuctionCategoriesNestingConfig CategoriesNestingConfig => categoriesNestingConfig;
        internal GameObject LotPrefab => lotPrefab;
        internal GameObject LotsContainer => lotsContainer;
        internal Button RefreshButton => refreshButton;
        internal Button ClearFiltersButton => clearFiltersButton;
        internal TMP_InputField SearchInput => searchInput;
        /// <summary>
        /// Unlike the other lists, this returns a new copy on each access; changes to it do not
        /// reach the serialized list.
        /// </summary>
        internal IEnumerable<Toggle> RarityFilterToggles => rarityFilterToggles.ToList();
        internal NumericStepper LevelFrom => levelFrom;
        internal NumericStepper LevelTo => levelTo;
        internal Toggle SortOnTimeToggle => sortOnTimeToggle;
        internal Toggle SortOnPriceToggle => sortOnPriceToggle;
        internal GameObject BirjaNewEntrySearchCriteriaMessage => birjaNewEntrySearchCriteriaMessage;
        internal GameObject BirjaFilters => birjaFilters;
        internal Toggle BirjaInStockToggle => birjaInStockToggle;
    }
}
