/*
 * Builds the auction content screen from a content model and turns clicks on its controls into
 * events for an owner to handle. Awake wires the filters, search, level steppers and clear button
 * to view events. Setup takes the model, picks auction or Birja panels by content type, subscribes
 * to the model's lot and flag events, hands the model to the pagination view and rebuilds
 * categories and lots. One lot view is created per model lot, and each lot's button events are
 * re-raised with that lot model attached. UpdateFilterVisuals pushes model filter values back into
 * the controls without firing their change events.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using static Prividex.Code.Common.UI.NumericStepper;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Pagination;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent {
    internal class AuctionUnifiedContentView : MonoBehaviour {
        internal delegate void OnRarityFilterChangeDelegate(ItemTags filterTag, bool isSelected);

        [SerializeField] private AuctionUnifiedContentBindinds bindings;
        [SerializeField] private AuctionContentPaginationView paginationView;
        
        private AuctionUnifiedContentModel model;

        /// <summary>
        /// Instances of the lot prefab in display order; the count drives row shading, and
        /// RemoveAllLots destroys each instance.
        /// </summary>
        private readonly List<GameObject> lotGameObjects = new List<GameObject>();
        /// <summary>
        /// Every category view created, nested ones included, so UpdateFromModel can destroy them
        /// all before rebuilding.
        /// </summary>
        private List<AuctionUnifiedContentCategoryView> runningCategories;
        private ILocalizationService localizationService;

        internal event Action<int> OnGoPage;
        internal event Action OnClearFiltersButtonClick;
        internal event Action<int> OnLevelFromChange;
        internal event Action<int> OnLevelToChange;
        internal event Action<string> OnSearchInputValueChange;
        internal event Action<bool> OnBirjaInStockFilterChange;
        internal event Action<AuctionCategoryModel> OnCategoryClick;
        internal event Action<AuctionLotModel> OnBirjaSearchResultsLotClick;
        internal event Action<AuctionLotModel> OnLotRemoveButtonClick;
        internal event Action<AuctionLotModel> OnLotBidButtonClick;
        internal event Action<AuctionLotModel> OnLotBuyoutButtonClick;
        internal event Action<AuctionLotModel> OnBirjaSellButtonClick;
        internal event Action<AuctionLotModel> OnBirjaCancelButtonClick;
        internal event Action<AuctionLotModel> OnLotBuyerInfoButtonClick;
        internal event Action<AuctionLotModel> OnLotSellerInfoButtonClick;
        internal event Action<AuctionLotModel> OnLotSellerPrivateMessageButtonClick;
        internal event Action<AuctionLotModel, bool> OnLotFavoriteToggleValueChange;
        internal event Action<IItemModel> OnSeachByItemButtonClick;

        internal event OnRarityFilterChangeDelegate OnRarityFilterChange;

        private void Awake() {
            paginationView.OnGoPage += i => {
                OnGoPage?.Invoke(i);
            };
            bindings.ClearFiltersButton.onClick.AddListener(() => {
                OnClearFiltersButtonClick?.Invoke();
            });
            foreach (Toggle rarityFilterToggle in bindings.RarityFilterToggles) {
                // Each toggle reads its rarity tag from an IItemTagImplementation component on the
                // same object; the tag is captured per toggle, so its listener reports the right
                // one.
                ItemTags filterTag = rarityFilterToggle.GetComponent<IItemTagImplementation>().ItemTag;
                rarityFilterToggle.onValueChanged.AddListener(value => {
                    OnRarityFilterChange?.Invoke(filterTag, value);
                });
            }
            bindings.LevelFrom.OnValueChange += value => {
                OnLevelFromChange?.Invoke(value);
            };
            bindings.LevelTo.OnValueChange += value => {
                OnLevelToChange?.Invoke(value);
            };
            bindings.SearchInput.onValueChanged.AddListener(value => {
                OnSearchInputValueChange?.Invoke(value);
            });
            // The in-stock toggle is optional in the bindings, so it is wired only when assigned.
            if (bindings.BirjaInStockToggle != null) {
                bindings.BirjaInStockToggle.onValueChanged.AddListener(value => {
                    OnBirjaInStockFilterChange?.Invoke(value);
                });
            }

            runningCategories = new List<AuctionUnifiedContentCategoryView>();
        }

        internal void Setup(AuctionUnifiedContentModel contentModel, ILocalizationService localizationService) {
            this.localizationService = localizationService;
            model = contentModel;
            AuctionUnifiedContentTypes contentType = model.Type;
            // Birja types show BirjaContents and hide AuctionContents; every other type does the
            // reverse. Birja filters are shown only for AllBirjaEntries, so MyBirjaEntries keeps
            // them hidden.
            bool isBirja = contentType is AuctionUnifiedContentTypes.AllBirjaEntries or AuctionUnifiedContentTypes.MyBirjaEntries;
            bindings.AuctionContents.ForEach(content => content.SetActive(!isBirja));
            bindings.BirjaContents.ForEach(content => content.SetActive(isBirja));
            if (bindings.BirjaFilters != null) {
                bindings.BirjaFilters.SetActive(model.Type == AuctionUnifiedContentTypes.AllBirjaEntries);
            }
            // From here on the model drives the lot list: AddLot on the model instantiates a row,
            // and RemoveAllLots on the model destroys all rows.
            model.OnLotAdded += AddLot;
            model.OnRemoveAllLots += RemoveAllLots;
            model.OnAllFiltersClearChange += UpdateClearFiltersAvailability;
            model.OnNewBirjaEntrySearchCriteriaSpecificationChange += UpdateSearchCriteriaMessageVisibility;
            // Sort toggles appear for AllLots and both Birja list types; the null-conditional lets
            // either toggle be left unassigned.
            bindings.SortOnTimeToggle?.gameObject.SetActive(model.Type is 
                AuctionUnifiedContentTypes.AllLots or 
                AuctionUnifiedContentTypes.AllBirjaEntries or 
                AuctionUnifiedContentTypes.MyBirjaEntries);
            bindings.SortOnPriceToggle?.gameObject.SetActive(model.Type is 
                AuctionUnifiedContentTypes.AllLots or 
                AuctionUnifiedContentTypes.AllBirjaEntries or 
                AuctionUnifiedContentTypes.MyBirjaEntries);
            // The pagination view gets the same model so it can follow page data changes.
            paginationView.SetModel(model);
            // The initial build covers lots already in the model before subscribing, because
            // OnLotAdded only reports later additions.
            UpdateFromModel();
        }

        private void UpdateSearchCriteriaMessageVisibility() {
            bindings.BirjaNewEntrySearchCriteriaMessage.SetActive(model.BirjaNewEntrySearchCriteriaUnspecified);
        }
        
        private void UpdateClearFiltersAvailability() {
            bindings.ClearFiltersButton.interactable = model.IsAnyFilterActive;
        }
        
        private void UpdateFromModel() {
            // Old category views are destroyed and runningCategories is cleared before the
            // categories are rebuilt.
            runningCategories.ForEach(categoryView => Destroy(categoryView.gameObject));
            runningCategories.Clear();
            MakeCategories(model.Categories, bindings.CategoriesContainer.transform);
            RebuildLots();
            UpdateClearFiltersAvailability();
        }

        /// <summary>
        /// Recursively instantiates one view per category and picks the prefab by depth. Depth
        /// counts Parent links: a category with a parent and a grandparent has depth 2. With three
        /// prefabs configured it gets index 2; with two it falls back to the last one, index 1.
        /// </summary>
        private void MakeCategories(List<AuctionCategoryModel> categoriesModels, Transform container) {
            foreach (AuctionCategoryModel categoryModel in categoriesModels) {
                int nestingLevel = 0;
                AuctionCategoryModel parent = categoryModel;
                while (parent.Parent != null) {
                    nestingLevel++;
                    parent = parent.Parent;
                }

                AuctionUnifiedContentCategoryView[] categoryPrefabs = bindings.CategoriesNestingConfig.CategoriesPrefabsByNestingLevel;
                AuctionUnifiedContentCategoryView categoryViewPrefab = nestingLevel < categoryPrefabs.Length
                    ? categoryPrefabs[nestingLevel]
                    : categoryPrefabs[^1];
                AuctionUnifiedContentCategoryView categoryView = Instantiate(categoryViewPrefab, container, false);
                categoryView.SetModel(categoryModel);
                // Forwards the category model that the clicked view reports.
                categoryView.OnClick += categoryModel => {
                    OnCategoryClick?.Invoke(categoryModel);
                };
                runningCategories.Add(categoryView);
                // Children are placed inside the parent view's ChildrenContainer and are also
                // added to runningCategories.
                if (categoryModel.HaveChildren) {
                    MakeCategories(categoryModel.GetChildren(), categoryView.ChildrenContainer);
                }
            }
        }
        
        /// <summary>
        /// Destroys existing rows, then recreates one row per model lot, so row shading restarts
        /// from the first row.
        /// </summary>
        private void RebuildLots() {
            RemoveAllLots();
            model.ListLots().ForEach(AddLot);
        }

        private void AddLot(AuctionLotModel lotModel) {
            GameObject lot = Instantiate(bindings.LotPrefab, bindings.LotsContainer.transform, false);
            AuctionLotView lotView = lot.GetComponent<AuctionLotView>();
            lotView.Run(lotModel, model, localizationService);
            // Count is read before this row is added, so the first row (count 0) gets
            // SetIsDark(true), the second gets false, and so on alternately.
            lotView.SetIsDark(lotGameObjects.Count % 2 == 0);
            // Each closure captures this lotModel, so the view's outward events carry the lot
            // whose buttons were pressed.
            lotView.OnRemoveButtonClick += () => {
                OnLotRemoveButtonClick?.Invoke(lotModel);
            };
            lotView.OnBidButtonClick += () => {
                OnLotBidButtonClick?.Invoke(lotModel);
            };
            lotView.OnBuyoutButtonClick += () => {
                OnLotBuyoutButtonClick?.Invoke(lotModel);
            };
            lotView.OnBirjaSellButtonClick += () => {
                OnBirjaSellButtonClick?.Invoke(lotModel);
            };
            lotView.OnBirjaCancelButtonClick += () => {
                OnBirjaCancelButtonClick?.Invoke(lotModel);
            };
            lotView.OnBuyerInfoButtonClick += () => {
                OnLotBuyerInfoButtonClick?.Invoke(lotModel);
            };
            lotView.OnSellerInfoButtonClick += () => {
                OnLotSellerInfoButtonClick?.Invoke(lotModel);
            };
            lotView.OnSellerPrivateMessageButtonClick += () => {
                OnLotSellerPrivateMessageButtonClick?.Invoke(lotModel);
            };
            lotView.OnFavoriteToggleValueChange += value => {
                OnLotFavoriteToggleValueChange?.Invoke(lotModel, value);
            };
            // Lot taps are forwarded only on the NewBirjaEntry screen; the tapped lot comes from
            // the lot view rather than from the captured lotModel.
            if (model.Type == AuctionUnifiedContentTypes.NewBirjaEntry) {
                lotView.OnBirjaSearchResultsLotTap += lot => {
                    OnBirjaSearchResultsLotClick?.Invoke(lot);
                };
            }
            // This adds the delegate currently stored in this view's event, not the event itself.
            // Handlers subscribed to OnSeachByItemButtonClick after this lot is created do not
            // reach it, and if none are subscribed, nothing is added.
            lotView.OnSeachByItemButtonClick += OnSeachByItemButtonClick;
            lotGameObjects.Add(lot);
        }

        /// <summary>
        /// Only destroys row objects; the model's list is left alone, which is why RebuildLots can
        /// re-add the rows from it.
        /// </summary>
        private void RemoveAllLots() {
            lotGameObjects.ForEach(Destroy);
            lotGameObjects.Clear();
        }
        
        /// <summary>
        /// Copies model filter values into the controls through the WithoutNotify setters, so this
        /// sync does not raise the rarity, search, level or in-stock events back to listeners.
        /// </summary>
        internal void UpdateFilterVisuals() {
            foreach (Toggle rarityFilterToggle in bindings.RarityFilterToggles) {
                ItemTags filterTag = rarityFilterToggle.GetComponent<IItemTagImplementation>().ItemTag;
                rarityFilterToggle.SetIsOnWithoutNotify(model.GetRarityFilterValue(filterTag));
            }
            bindings.SearchInput.SetTextWithoutNotify(model.ItemNameFilterText);
            // The two steppers differ only in the first argument, 0 for LevelFrom and 1 for
            // LevelTo; both use MaximumLevel.
            bindings.LevelFrom.SetValuesWithoutNotify(0, model.MaximumLevel, model.LevelFrom, 1);
            bindings.LevelTo.SetValuesWithoutNotify(1, model.MaximumLevel, model.LevelTo, 1);
            if (bindings.BirjaInStockToggle != null) {
                bindings.BirjaInStockToggle.SetIsOnWithoutNotify(model.BirjaInStockFilter);
            }
        }
    }
}
