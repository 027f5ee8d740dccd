/*
 * Builds the shared auction lot list from an AuctionUnifiedContentModel and turns widget input
 * into the view's own events. Awake hooks the buttons, rarity toggles, level fields, search box
 * and pagination to those events. It must run before Setup, because it creates the category list
 * that Setup rebuilds. Setup subscribes to the model so that rows are added or wiped when the
 * model says so, then draws the category tree, the rows and the clear-filters state. Nothing here
 * writes to the model; listeners handle the events and call UpdateFilterVisuals to push filter
 * state back.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Pagination;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Toggle = UnityEngine.UI.Toggle;

namespace Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent {
    /// <summary>
    ///     Аукцион.
    ///     Общее отображение лотов на всех Контентах
    /// </summary>
    internal class AuctionUnifiedContentView : MonoBehaviour {
        /// <summary>
        /// Scene references for the buttons, toggles, level fields, search input, containers and
        /// prefabs; Awake and Setup need all of them assigned.
        /// </summary>
        [SerializeField]
        AuctionUnifiedContentBindinds bindings;
        [SerializeField]
        AuctionContentPaginationView paginationView;

        /// <summary>
        /// Root objects of the lot rows in display order; the count before each add decides that
        /// row's striping.
        /// </summary>
        readonly List<GameObject> lotGameObjects = new List<GameObject>();

        AuctionUnifiedContentModel model;
        /// <summary>
        /// Every category view created, nested ones included, so that a rebuild can destroy them
        /// all.
        /// </summary>
        List<AuctionUnifiedContentCategoryView> runningCategories;

        ILocalizationService localizationService;

        internal event Action<int> OnGoPage;
        internal event Action OnRefreshButtonClick;
        internal event Action OnClearFiltersButtonClick;
        internal event Action<int> OnLevelFromChange;
        internal event Action<int> OnLevelToChange;
        internal event Action<string> OnSearchInputValueChange;
        internal event Action<AuctionUnifiedContentCategoryModel> OnCategoryClick;
        internal event Action<AuctionLotModel> OnLotRemoveButtonClick;
        internal event Action<AuctionLotModel> OnLotBidButtonClick;
        internal event Action<AuctionLotModel> OnLotBuyoutButtonClick;
        internal event Action<AuctionLotModel> OnLotBuyerInfoButtonClick;
        internal event Action<AuctionLotModel> OnLotSellerInfoButtonClick;
        internal event Action<AuctionLotModel> OnLotSellerPrivateMessageButtonClick;
        internal event Action<AuctionLotModel, bool> OnLotFavoriteToggleValueChange;
        internal event OnRarityFilterChangeDelegate OnRarityFilterChange;

        void Awake() {
            paginationView.OnGoPage += i => OnGoPage?.Invoke(i);
            bindings.RefreshButton.onClick.AddListener(() => OnRefreshButtonClick?.Invoke());
            bindings.ClearFiltersButton.onClick.AddListener(() => OnClearFiltersButtonClick?.Invoke());

            // Each toggle's tag is read once here and captured in its own closure, so a change
            // reports that toggle's tag with its new state.
            foreach(Toggle toggle in bindings.RarityFilterToggles) {
                ItemTags filterTag = toggle.GetComponent<IItemTagImplementation>().ItemTag;
                toggle.onValueChanged.AddListener(value => OnRarityFilterChange?.Invoke(filterTag, value));
            }

            bindings.LevelFrom.OnValueChange += value => OnLevelFromChange?.Invoke(value);
            bindings.LevelTo.OnValueChange += value => OnLevelToChange?.Invoke(value);
            bindings.SearchInput.onValueChanged.AddListener(value => OnSearchInputValueChange?.Invoke(value));

            runningCategories = new List<AuctionUnifiedContentCategoryView>();
        }

        internal void Setup(AuctionUnifiedContentModel contentModel,
                            ILocalizationService localizationService) {
            this.localizationService = localizationService;

             model = contentModel;
             model.OnLotAdded += AddLot;
             model.OnRemoveAllLots += RemoveAllLots;
             model.OnClearFiltersAvailabilityChange += UpdateClearFiltersAvailability;

             // The time and price sort toggles are shown only on the AllLots content type.
             bindings.SortOnTimeToggle.gameObject.SetActive(model.Type == AuctionUnifiedContentTypes.AllLots);
             bindings.SortOnPriceToggle.gameObject.SetActive(model.Type == AuctionUnifiedContentTypes.AllLots);

             paginationView.SetModel(model);

            UpdateFromModel();
        }

        void UpdateClearFiltersAvailability() {
            bindings.ClearFiltersButton.interactable = model.IsClearFilterAvailable;
        }

        void UpdateFromModel() {
            // The list is cleared after destroying, so a second call starts from an empty list.
            runningCategories.ForEach(categoryView => Destroy(categoryView.gameObject));
            runningCategories.Clear();
            MakeCategories(model.Categories, bindings.CategoriesContainer.transform);
            RebuildLots();
            UpdateClearFiltersAvailability();
        }

        /// <summary>
        /// Instantiates a view for each category and recurses into its children, placing them
        /// inside the parent view's ChildrenContainer, so the tree is built depth-first.
        /// </summary>
        void MakeCategories(List<AuctionUnifiedContentCategoryModel> categoriesModels, Transform container) {
            foreach(AuctionUnifiedContentCategoryModel categoryModel in categoriesModels) {
                // Depth is the number of Parent links up to a root: a root category is 0 and its
                // child is 1.
                int nestedLevel = 0;
                AuctionUnifiedContentCategoryModel currentParent = categoryModel;
                while(currentParent.Parent != null) {
                    nestedLevel++;
                    currentParent = currentParent.Parent;
                }

                // Depths past the end of the prefab array reuse the last prefab: with two prefabs,
                // depths 0 and 1 get their own and depth 3 gets index 1. The array must not be
                // empty.
                AuctionUnifiedContentCategoryView categoryPrefab = nestedLevel < bindings.CategoriesPrefabsByNestingLevel.Length
                    ? bindings.CategoriesPrefabsByNestingLevel[nestedLevel]
                    : bindings.CategoriesPrefabsByNestingLevel[bindings.CategoriesPrefabsByNestingLevel.Length - 1];

                AuctionUnifiedContentCategoryView categoryView = Instantiate(categoryPrefab, container, false);
                categoryView.SetModel(categoryModel);
                categoryView.OnClick += clickedCategoryModel => OnCategoryClick?.Invoke(clickedCategoryModel);
                runningCategories.Add(categoryView);

                if(categoryModel.HaveChildren) {
                    MakeCategories(categoryModel.GetChildren(), categoryView.ChildrenContainer);
                }
            }
        }

        /// <summary>
        /// Clears the existing rows first, so the striping count restarts at zero.
        /// </summary>
        void RebuildLots() {
            RemoveAllLots();
            model.ListLots().ForEach(AddLot);
        }

        /// <summary>
        /// Also the model's OnLotAdded handler, so lots added later are appended after the existing
        /// rows and continue the striping.
        /// </summary>
        void AddLot(AuctionLotModel lotModel) {
            var lot = Instantiate(bindings.LotPrefab, bindings.LotsContainer.transform, false);
            AuctionLotView lotView = lot.GetComponent<AuctionLotView>();

            // Run must come before Setup, since Run stores the row's text templates, which Setup
            // then overwrites.
            lotView.Run();
            lotView.Setup(lotModel, model, localizationService);
            // Rows alternate by position: the first row (count 0) is dark, the second bright and
            // the third dark again.
            lotView.SetIsDark(lotGameObjects.Count % 2 == 0);

            // Each handler captures this row's lot model, so the outer events report which lot was
            // acted on.
            lotView.OnRemoveButtonClick += () => OnLotRemoveButtonClick?.Invoke(lotModel);
            lotView.OnBidButtonClick += () => OnLotBidButtonClick?.Invoke(lotModel);
            lotView.OnBuyoutButtonClick += () => OnLotBuyoutButtonClick?.Invoke(lotModel);
            lotView.OnBuyerInfoButtonClick += () => OnLotBuyerInfoButtonClick?.Invoke(lotModel);
            lotView.OnSellerInfoButtonClick += () => OnLotSellerInfoButtonClick?.Invoke(lotModel);
            lotView.OnSellerPrivateMessageButtonClick += () =>
                OnLotSellerPrivateMessageButtonClick?.Invoke(lotModel);
            lotView.OnFavoriteToggleValueChange += value => OnLotFavoriteToggleValueChange?.Invoke(lotModel, value);

            lotGameObjects.Add(lot);
        }

        void RemoveAllLots() {
            lotGameObjects.ForEach(Destroy);
            lotGameObjects.Clear();
        }

        /// <summary>
        /// Uses the WithoutNotify setters, so that this refresh does not raise the rarity, search
        /// or level events back to listeners.
        /// </summary>
        internal void UpdateFilterVisuals() {
            foreach(Toggle toggle in bindings.RarityFilterToggles) {
                ItemTags filterTag = toggle.GetComponent<IItemTagImplementation>().ItemTag;
                toggle.SetIsOnWithoutNotify(model.GetRarityFilterValue(filterTag));
            }

            bindings.SearchInput.SetTextWithoutNotify(model.ItemNameFilterText);
            // Both level fields get model.MaximumLevel and the model's current value; the first
            // argument is zero for LevelFrom and one for LevelTo.
            bindings.LevelFrom.SetValuesWithoutNotify(decimal.Zero, model.MaximumLevel, model.LevelFrom);
            bindings.LevelTo.SetValuesWithoutNotify(decimal.One, model.MaximumLevel, model.LevelTo);
        }

        /// <summary>
        /// Signature of OnRarityFilterChange: the toggle's item tag and whether the toggle is now
        /// on.
        /// </summary>
        internal delegate void OnRarityFilterChangeDelegate(ItemTags filterTag, bool isSelected);
    }
}
