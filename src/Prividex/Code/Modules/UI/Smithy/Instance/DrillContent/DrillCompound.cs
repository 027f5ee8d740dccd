/*
 * Drives a virtualized, color-filtered grid of drill items in the smithy. Start caches the grid
 * layout settings, resolves services and calls RefreshData. RefreshData loads the drill data,
 * builds the color tabs once, blocks the UI and fetches item models for the listed ids.
 * OnFetchedItemModels unblocks the UI and runs UpdateBody, which filters items, sizes the
 * container and takes pooled cells only for grid slots that overlap the viewport, returning the
 * rest on every scroll. The selection is tracked as a data object and pushed to the selection
 * sub-content, whose drill event reloads everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.SelectionSubContent;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent
{
    internal class DrillCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        [SerializeField] private DrillBindings bindings;
        [SerializeField] private DrillSelectionSubContentCompound selectionSubContent;

        private DrillItemsFactory drillItemsFactory;
        private ITweener tweener;
        private DrillDataProvider drillDataLoader;

        /// <summary>
        /// Holds only the cells that currently exist; an item missing here is either filtered out
        /// or scrolled off screen.
        /// </summary>
        private Dictionary<DrillItemData, GameObject> drillItemDataToVisibleGameObject;
        /// <summary>
        /// Items that pass the current filter, in grid order; an item's index decides its cell.
        /// </summary>
        private List<DrillItemData> pastFiltersItemDatas;

        private RectTransform containerTransform;
        private GridLayoutGroup gridLayout;
        private Vector2 gridSpacing;
        private RectOffset gridPadding;
        /// <summary>
        /// Kept as a float so the divisions in the row math are not truncated to integers.
        /// </summary>
        private float columns;
        private Vector2 gridSize;
        /// <summary>
        /// Captured once in Start and used as the visibility bounds in UpdateItemsVisibility.
        /// </summary>
        private Rect viewportRect;

        private bool isDestroyed;

        private DrillDataRoot drillDataRoot;

        private List<DrillItemData> allItemsDatas;
        private List<ColorData> colorDatas;

        private List<IItemModel> itemsModelsForDrilling;
        private IItemModelsFactory itemModelsFactory;
        private List<IItemModel> drillPrototypesModels;

        private void Start()
        {
            containerTransform = bindings.ItemsContainer.GetComponent<RectTransform>();
            gridLayout = bindings.ItemsContainer.GetComponent<GridLayoutGroup>();
            // The layout group is disabled and its spacing, padding, column count and cell size
            // are copied, because cells are placed by hand in UpdateItemsVisibility and an active
            // layout group would rearrange them.
            gridLayout.enabled = false;
            gridSpacing = gridLayout.spacing;
            gridPadding = gridLayout.padding;
            columns = gridLayout.constraintCount;
            gridSize = gridLayout.cellSize;

            viewportRect = bindings.ItemsViewport.rect;

            drillItemDataToVisibleGameObject = new Dictionary<DrillItemData, GameObject>();
            pastFiltersItemDatas = new List<DrillItemData>();

            drillItemsFactory = Convergence.Ask<DrillItemsFactory>();
            tweener = Convergence.Ask<ITweener>();
            drillDataLoader = Convergence.Ask<DrillDataProvider>();

            itemModelsFactory = Convergence.Ask<IItemModelsFactory>();

            // Keeps the scrollbar handle at no less than 15% of the track, whatever the content
            // height.
            bindings.ItemsContainerScrollRect.onValueChanged.AddListener(x =>
                bindings.ItemsContainerScrollBar.size = Mathf.Clamp(bindings.ItemsContainerScrollBar.size, .15f, 1)
            );
            // Every scroll re-runs the visibility pass, so cells are created or pooled as rows
            // enter or leave the viewport.
            bindings.ItemsContainerScrollRect.onValueChanged.AddListener(x => UpdateItemsVisibility());

            // A drill in the sub-content reloads all data, which fetches the models again and
            // restores the selection by id.
            selectionSubContent.OnDrill += RefreshData;

            RefreshData();
        }

        private void RefreshData() => drillDataLoader.LoadDrillData(drillDataRoot =>
        {
            // The result arrives through a callback; once OnDestroy has set the flag, it is
            // dropped.
            if (isDestroyed)
            {
                return;
            }

            this.drillDataRoot = drillDataRoot;

            // Any running countdown is killed first so two tweens never write Relax at once; when
            // Relax is positive, a new tween eases it down to 0 with InSine.
            relaxTimeTween?.Kill();
            if (drillDataRoot.Relax > 0)
            {
                relaxTimeTween = tweener.TweenAnythingTo(() => drillDataRoot.Relax, value => drillDataRoot.Relax = value, 0, drillDataRoot.Relax);
                relaxTimeTween.SetEase(TweenerEasing.InSine);
            }

            // A missing Items or List yields an empty list, so filtering and lookups work on zero
            // items.
            allItemsDatas = drillDataRoot.Items?.List?.ToList() ?? new List<DrillItemData>();
            List<FullItemData> allItemsProtosDatas = drillDataRoot.DrillsAll?.List?.ToList();
            if (allItemsProtosDatas == null)
            {
                this.FireException((Action)RefreshData, "allItemsDatas is null.");
            }
            drillPrototypesModels = itemModelsFactory.ProduceModelsByItemsDatas(allItemsProtosDatas.ConvertAll(input => (IFullItemData)input));

            // colorDatas is null only on the first load, so the tabs are created once and later
            // refreshes keep the first color list and its Know flags.
            if (colorDatas == null)
            {
                colorDatas = drillDataRoot.Colors.List.ToList();
                foreach (ColorData data in colorDatas)
                {
                    // Only colors marked as known get a tab.
                    if (data.Know)
                    {
                        var tabGameObject = Instantiate(bindings.TabPrefab, bindings.TabsContainer.transform);
                        var tab = tabGameObject.GetComponent<Tab>();
                        tab.TabGroup = bindings.TabGroup;

                        var tabExtension = tabGameObject.GetComponent<DrillTabExtension>();
                        tabExtension.Setup(data);
                    }
                }

                // Rebuilds the tab row once with the new tabs, then disables the layout so the tab
                // positions stay fixed.
                LayoutRebuilder.ForceRebuildLayoutImmediate(bindings.TabsLayout.GetComponent<RectTransform>());
                bindings.TabsLayout.enabled = false;
                bindings.TabGroup.ValidateOneTabIsActive();
                bindings.TabGroup.CurrentlyActiveTab.Activate(false);
                // Registered after the initial activation; each later tab switch re-runs
                // UpdateBody.
                bindings.TabGroup.OnTabActivation += DrillTabsOnActivation;
            }
    
            // Every blocker is blocked here and unblocked in OnFetchedItemModels, so these two
            // calls must stay paired.
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            Convergence.Ask<IItemsInfoProvider>()
                .FetchInventoryItemModelsForItemIds(allItemsDatas.Select(data => data.Id).ToArray(), OnFetchedItemModels);
        });

        private void DrillTabsOnActivation(Tab selectionContentData) => UpdateBody();

        private void OnFetchedItemModels(List<IItemModel> itemsModels)
        {
            if (isDestroyed)
            {
                return;
            }

            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());

            itemsModelsForDrilling = itemsModels;

            UpdateBody();

            // After a reload the selected data object belongs to the old list, so it is looked up
            // again by Id; if the id is gone, Find returns null and SelectItem clears the
            // selection.
            if (selectedItemData != null)
            {
                DrillItemData found = allItemsDatas.Find(data => data.Id == selectedItemData.Id);
                SelectItem(found);
            }
        }

        /// <summary>
        /// Order matters: the height needs the filtered count, and the visibility pass needs both
        /// the filtered list and the new height.
        /// </summary>
        private void UpdateBody()
        {
            FilterItemDatas();
            UpdateContainerHeight();
            UpdateItemsVisibility();
        }

        private void FilterItemDatas()
        {
            pastFiltersItemDatas.Clear();

            var currentTab = bindings.TabGroup.CurrentlyActiveTab.GetComponent<DrillTabExtension>();

            // An item passes when the active tab has no color Data or has the item's ColorText,
            // and that ColorText belongs to a known color; a tab whose Data was never set
            // therefore shows every known color.
            foreach (DrillItemData itemData in allItemsDatas.Where(itemData =>
                     {
                         bool filterByTabResult = currentTab.Data == null ||
                                                  currentTab.Data.ColorText == itemData.ColorText;

                         bool filterByItemKnown = colorDatas.Find(data => data.ColorText == itemData.ColorText && data.Know) != null;

                         return filterByTabResult && filterByItemKnown;
                     }))
            {
                pastFiltersItemDatas.Add(itemData);
            }
        }

        private float containerHeight;
        private void UpdateContainerHeight()
        {
            // Rows round up: 7 items in 3 columns give 3 rows, so the height is 3 cell heights
            // plus the top padding plus 2 spacings. Bottom padding is not added, and with zero
            // items the result (top padding minus one spacing) is clamped to 0.
            float rows = Mathf.Ceil(pastFiltersItemDatas.Count / columns);
            containerHeight = Mathf.Max(0, rows * gridSize.y + gridPadding.top + gridSpacing.y * (rows - 1));
            containerTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, containerHeight);
        }

        private void UpdateItemsVisibility()
        {
            // DisposeOf phase.
            foreach (DrillItemData itemData in drillItemDataToVisibleGameObject.Keys.ToList())
            {
                // Item shouldn't be on screen for logic.
                if (!pastFiltersItemDatas.Contains(itemData))
                {
                    drillItemsFactory.DisposeOfDrillItem(drillItemDataToVisibleGameObject[itemData].gameObject);
                    drillItemDataToVisibleGameObject.Remove(itemData);
                }
            }

            // Show is out phase.
            float normalizedPosition = bindings.ItemsContainerScrollRect.verticalNormalizedPosition;
            // i is 1-based, so ceil(i / columns) counts the rows up to and including this item.
            int i = 1;
            int max = pastFiltersItemDatas.Count;
            while (i-1 < max)
            {
                var itemData = pastFiltersItemDatas[i - 1];

                // With 3 columns and i = 5: rows = ceil(5/3) = 2 and column = 5 - 1*3 = 2; after
                // the decrements the item sits at zero-based row 1, column 1.
                float rowsUpToHere = Mathf.Ceil(i / columns);
                float restColumnsToRow = i - (rowsUpToHere - 1) * columns;

                rowsUpToHere--;
                restColumnsToRow--;
            
                // x grows with the column from the left padding; y is negative and grows downward
                // from the top padding.
                Vector3 localPosition = new Vector3(gridSize.x * restColumnsToRow + gridSpacing.x * restColumnsToRow + gridPadding.left,
                    gridSize.y * -rowsUpToHere - gridSpacing.y * rowsUpToHere - gridPadding.top);
            
                // Shifts the cell by the scrolled distance, (containerHeight - viewport height) *
                // (1 - verticalNormalizedPosition), which is 0 at the top; with a 1000 high
                // container, a 400 high viewport and position 0.25 the shift is 600 * 0.75 = 450.
                // Subtracting a cell height makes the rect start at the cell's bottom edge before
                // it is tested against viewportRect.
                Rect containerRectAbsolute = new Rect(new Vector2(localPosition.x, localPosition.y + (containerHeight-viewportRect.height) 
                                                                                                   * (1 - normalizedPosition) 
                                                                                                   - gridSize.y),
                    gridSize);

                drillItemDataToVisibleGameObject.TryGetValue(itemData, out GameObject visible);
                if (containerRectAbsolute.Overlaps(viewportRect))
                {
                    if (visible == null)
                    {
                        IItemModel itemModelForDrill = itemsModelsForDrilling.Find(model => model.Id == itemData.Id);

                        // A pooled cell is taken, activated and reparented without keeping its
                        // world position, then recorded before it is set up.
                        visible = drillItemsFactory.ProduceDrillItem(containerTransform);
                        visible.gameObject.SetActive(true);
                        visible.transform.SetParent(containerTransform, false);
                        drillItemDataToVisibleGameObject.Add(itemData, visible);

                        var dic = visible.GetComponent<DrillItemCompound>();
                        dic.Setup(itemData, itemModelForDrill);
                        // ResetByPool clears this event, so a reused cell does not call back into
                        // an earlier item.
                        dic.OnSelectionButtonClick += () => SelectItem(itemData);

                        // A selected item that scrolls back into view gets its indicator again,
                        // since Setup clears it.
                        if (selectedItemData == itemData)
                        {
                            dic.IndicateSelection(true);
                        }
                    }

                    // Reapplied to cells that already existed too, because a filter change can
                    // move an item to another slot.
                    visible.transform.localPosition = localPosition;
                }
                else
                {
                    if (visible != null)
                    {
                        // A cell that scrolled out is returned to the pool and forgotten, so it
                        // can serve other rows.
                        drillItemsFactory.DisposeOfDrillItem(visible.gameObject);
                        drillItemDataToVisibleGameObject.Remove(itemData);
                    }
                }

                i++;
            }
        }

        private DrillItemData selectedItemData;
        private ITween relaxTimeTween;

        /// <summary>
        /// Selecting the current item again does nothing; otherwise the old selection is cleared,
        /// and passing null leaves the sub-content on its instructions.
        /// </summary>
        private void SelectItem(DrillItemData itemData)
        {
            if (itemData == selectedItemData)
            {
                return;
            }

            DeselectItem();
            selectedItemData = itemData;

            if (selectedItemData == null)
            {
                return;
            }

            // The selected item may be off screen and have no cell; its indicator is then set when
            // its cell is created.
            drillItemDataToVisibleGameObject.TryGetValue(selectedItemData, out GameObject visible);
            var drillItemCompound = visible != null ? visible.GetComponent<DrillItemCompound>() : null;
            if (drillItemCompound != null)
            {
                drillItemCompound.IndicateSelection(true);
            }
            
            // Looks up the fetched model by Id; its Color then picks the first prototype model of
            // the same color.
            IItemModel itemModelToDrill = itemsModelsForDrilling.Find(itemModel => itemModel.Id == selectedItemData.Id);
            // For color only
            IItemModel drillPrototypeModel = drillPrototypesModels.Find(itemModel => itemModel.Color == itemModelToDrill.Color);

            selectionSubContent.ShowItem(selectedItemData, itemModelToDrill, drillPrototypeModel, drillDataRoot);
        }

        private void DeselectItem()
        {
            // Instructions are shown before the old indicator is cleared; SelectItem replaces them
            // when a new item is chosen.
            selectionSubContent.ShowInstructions();

            if (selectedItemData != null)
            {
                drillItemDataToVisibleGameObject.TryGetValue(selectedItemData, out GameObject visible);
                var drillItemCompound = visible != null ? visible.GetComponent<DrillItemCompound>() : null;
                if (drillItemCompound != null)
                {
                    drillItemCompound.IndicateSelection(false);
                }
            }
        }

        /// <summary>
        /// Stops the Relax countdown and returns every visible cell to the pool when the UI closes.
        /// </summary>
        public void HandleUiClose()
        {
            relaxTimeTween?.Kill();
            foreach (GameObject visible in drillItemDataToVisibleGameObject.Values)
            {
                drillItemsFactory.DisposeOfDrillItem(visible);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The load and fetch callbacks check this flag so they do nothing after destruction.
            isDestroyed = true;
        }
    }
}
