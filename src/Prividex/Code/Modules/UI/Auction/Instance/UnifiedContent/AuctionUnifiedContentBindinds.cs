/*
 * Holds the scene references for the unified auction content: containers and prefabs for
 * categories and lots, the refresh and clear-filter buttons, a search field, and the rarity,
 * level-range and sort controls. Unity fills the fields from the inspector, and other code reads
 * them through internal read-only properties. The rarity toggles are the only member handed out as
 * a copy.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent {
    internal class AuctionUnifiedContentBindinds : MonoBehaviour {
#pragma warning disable 649
        [SerializeField] GameObject categoriesContainer;
        [SerializeField] AuctionUnifiedContentCategoryView[] categoriesPrefabsByNestingLevel;
        [SerializeField] GameObject lotPrefab;
        [SerializeField] GameObject lotsContainer;
        [SerializeField] Button refreshButton;
        [SerializeField] Button clearFiltersButton;
        [SerializeField] TMP_InputField searchInput;
        [SerializeField] List<Toggle> rarityFilterToggles;
        [SerializeField] NumericStepper levelFrom;
        [SerializeField] NumericStepper levelTo;
        [SerializeField] Toggle sortOnTimeToggle;
        [SerializeField] Toggle sortOnPriceToggle;
#pragma warning restore 649

        internal GameObject CategoriesContainer => categoriesContainer;

        /// <summary>
        /// Returns the serialized array itself, so a caller can change its elements.
        /// </summary>
        internal AuctionUnifiedContentCategoryView[] CategoriesPrefabsByNestingLevel =>
            categoriesPrefabsByNestingLevel;

        internal GameObject LotPrefab => lotPrefab;

        internal GameObject LotsContainer => lotsContainer;

        internal Button RefreshButton => refreshButton;

        internal Button ClearFiltersButton => clearFiltersButton;

        internal TMP_InputField SearchInput => searchInput;

        /// <summary>
        /// ToList builds a new list on every read. Callers can't add or remove toggles in the
        /// serialized list, and each access allocates.
        /// </summary>
        internal IEnumerable<Toggle> RarityFilterToggles => rarityFilterToggles.ToList();

        internal NumericStepper LevelFrom => levelFrom;

        internal NumericStepper LevelTo => levelTo;

        internal Toggle SortOnTimeToggle => sortOnTimeToggle;

        internal Toggle SortOnPriceToggle => sortOnPriceToggle;
    }
}
