/*
 * Lets the player reorder inventory items by long-pressing one and dragging it onto another, while
 * the sort toggle is on and no filter is active. A per-frame function registered with
 * IMyUpdateRegistry polls the mouse. A press starts a 0.4 second timer coroutine; if the pointer
 * is then still over an inventory item inside the scroll viewport, it spawns a pooled drag copy
 * and freezes the scroll view. Moves carry the copy, mark the before or after drop point, or
 * auto-scroll outside the viewport. Release saves the active tab's new order with the UI blocked,
 * then reloads.
 */
using System.Collections;
using System.Linq;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.Inventory;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.Inventory
{
    internal class InventorySort : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Converts how far the pointer is past the viewport's top or bottom edge into auto-scroll
        /// speed while dragging.
        /// </summary>
        [SerializeField]
        [Range(1, 50)]
        private int scrollVelocityFactor = 10;
        [SerializeField]
        private InventoryController inventoryController;
        [SerializeField]
        private GameObject sortPlaceIndicatorPrefab;

        private Coroutine sortBeginCoroutine;
        private Vector3 lastMousePosition;
        private WaitForSeconds delay;
        /// <summary>
        /// Non-null only while a drag is in progress; the move and release handlers use it as the
        /// drag flag.
        /// </summary>
        private IItem draggingItem;
        private Camera cam;
        private IItemsFactory itemsFactory;
        private Vector3 mouseDelta;
        private GameObject dragLayer;
        /// <summary>
        /// Captured once in Start and used as the bottom bound for auto-scrolling.
        /// </summary>
        private Rect viewportRect;
        private RectTransform viewport;
        private float originalDecelerationRate;
        /// <summary>
        /// Item under the pointer at the last move inside the viewport, and which side of it the
        /// drop goes; null when the pointer is outside, which makes a release save nothing.
        /// </summary>
        private IItemModel sortTargetItemModel;
        private SortTargetModes sortTargetMode;
        private IItemModel originalDragItemModel;
        private InventoryBindings bindings;
        private IInventoryModel inventoryModel;
        /// <summary>
        /// Invisible full-size image on the drag layer, shown during a drag; it is hidden around
        /// each raycast so the hit lands on the items beneath it.
        /// </summary>
        private GameObject cover;
        private GameObject sortPlaceIndicator;
        private IMyUpdateRegistry myUpdate;

        internal bool IsSortMode
        {
            get { return bindings.SortToggle.isOn; }
        }

        protected void Start()
        {
            bindings = inventoryController.GetBindings();
            // Turning sort on clears filters, since a press starts no drag while any filter is
            // active; either way every item's BySort tag is reset to the toggle's new value.
            bindings.SortToggle.onValueChanged.AddListener(value =>
            {
                if (value)
                    inventoryModel.ClearFilters();
                UpdateSortTags(inventoryModel.GetAllItems());
            });

            inventoryModel = inventoryController.GetInventoryModel();
            inventoryModel.OnAnyFilterChange += HandleAnyFilterChange;
            inventoryModel.OnItemsAdded += UpdateSortTags;

            cam = Convergence.Ask<IMainCameraGetter>().GetMainCamera();
            dragLayer = Convergence.Ask<IUiLayerGetter>().GetItemsDraggingLayer();
            itemsFactory = Convergence.Ask<IItemsFactory>();

            delay = new WaitForSeconds(.4f);
            lastMousePosition = Input.mousePosition;
            viewport = bindings.ScrollRect.viewport;
            viewportRect = viewport.rect;
            originalDecelerationRate = bindings.ScrollRect.decelerationRate;

            // Starting a scroll drag or a wheel scroll cancels a pending long press, so scrolling
            // does not turn into a sort drag.
            bindings.ScrollRect.OnMyBeginDrag += AbortSortBeginCoroutine;
            bindings.ScrollRect.OnMyScrollWheel += AbortSortBeginCoroutine;

            sortPlaceIndicator = Instantiate(sortPlaceIndicatorPrefab, dragLayer.transform, false);
            sortPlaceIndicator.SetActive(false);

            cover = new GameObject();
            cover.SetActive(false);
            cover.transform.SetParent(dragLayer.transform, false);
            // Stretch anchors with a zero size delta make the cover fill the drag layer; the clear
            // color hides it while the Image can still take raycasts.
            var rt = cover.AddComponent<RectTransform>();
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = new Vector2(1f, 1f);
            rt.pivot = new Vector2(.5f, .5f);
            rt.sizeDelta = Vector2.zero;
            var image = cover.AddComponent<UnityEngine.UI.Image>();
            image.color = Color.clear;

            myUpdate = Convergence.Ask<IMyUpdateRegistry>();
            myUpdate.RegisterUpdateFunction(MyUpdate);

            UpdateSortTags(inventoryModel.GetAllItems());
        }

        /// <summary>
        /// Filters and sort mode exclude each other: when a filter becomes active, the toggle is
        /// switched off without firing its listener, so the tags are reset here instead.
        /// </summary>
        private void HandleAnyFilterChange()
        {
            if (inventoryModel.IsAnyFilterActive && bindings.SortToggle.isOn)
            {
                bindings.SortToggle.SetIsOnWithoutNotify(false);
                UpdateSortTags(inventoryModel.GetAllItems());
            }
        }

        private void UpdateSortTags(System.Collections.Generic.List<IItemModel> itemModels)
        {
            itemModels.ForEach(itemModel => itemModel.SetTag(ItemTags.BySort, bindings.SortToggle.isOn));
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
                AbortSortBeginCoroutine();
        }

        /// <summary>
        /// Handlers run in the order move, release, press; mouseDelta is zeroed on still frames so
        /// a stale movement is never reused.
        /// </summary>
        void MyUpdate()
        {
            if (Input.mousePosition != lastMousePosition)
            {
                HandleMouseMove();
            }
            else
            {
                mouseDelta = Vector3.zero;
            }

            if (Input.GetMouseButtonUp(0))
            {
                HandleMouseButtonUp();
            }

            if (Input.GetMouseButtonDown(0))
            {
                HandleMouseButtonDown();
            }
        }

        private void HandleMouseButtonDown()
        {
            if (bindings.SortToggle.isOn && !inventoryModel.IsAnyFilterActive)
                sortBeginCoroutine = StartCoroutine(SortBeginCoroutine());
        }

        /// <summary>
        /// Waits the long-press delay, then begins a drag only if the pointer is inside the
        /// viewport over an item of the inventory model; otherwise nothing happens. IgnoreDragging
        /// stops the scroll view from following the pointer, and a deceleration rate of 1 keeps the
        /// auto-scroll velocity from decaying.
        /// </summary>
        private IEnumerator SortBeginCoroutine()
        {
            yield return delay;

            if (IsMouseInsideScrollViewport)
            {
                var originalDragItem = GetInventoryItemUnderMouse();
                if (originalDragItem != null)
                {
                    OpenUrl.Disarm();
                    originalDragItemModel = originalDragItem.Model;
                    bindings.ScrollRect.IgnoreDragging = true;
                    bindings.ScrollRect.decelerationRate = 1f;
                    draggingItem = itemsFactory.ProduceDragItemFromPool(originalDragItemModel.CloneCurrentShallow(), dragLayer.transform);
                    draggingItem.Transform.localScale = originalDragItem.Transform.lossyScale;
                    draggingItem.GameObject.transform.position = originalDragItem.GameObject.transform.position;
                    cover.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Takes only the topmost raycast hit, looks for an IItem on it or a parent, and returns it
        /// only if its model is among the inventory model's items; otherwise it returns null.
        /// </summary>
        private IItem GetInventoryItemUnderMouse()
        {
            var results = new System.Collections.Generic.List<RaycastResult>();
            var pointerEventData = new PointerEventData(EventSystem.current);
            pointerEventData.position = Input.mousePosition;
            EventSystem.current.RaycastAll(pointerEventData, results);
            if (results.Any())
            {
                var gameObject = results.First().gameObject;
                var item = gameObject.GetComponentInParent<IItem>();
                if (item != null)
                    if (inventoryModel.GetAllItems().Contains(item.Model))
                        return item;
            }

            return null;
        }

        bool IsMouseInsideScrollViewport
        {
            get { return RectTransformUtility.RectangleContainsScreenPoint(bindings.ScrollRect.viewport, new Vector2(Input.mousePosition.x, Input.mousePosition.y), cam); }
        }

        private void HandleMouseMove()
        {
            mouseDelta = Input.mousePosition - lastMousePosition;
            lastMousePosition = Input.mousePosition;
            if (draggingItem != null)
            {
                draggingItem.GameObject.transform.localPosition += mouseDelta;

                // Inside the viewport, auto-scrolling stops and the drop target is recomputed from
                // the item under the pointer.
                if (IsMouseInsideScrollViewport)
                {
                    bindings.ScrollRect.velocity = Vector2.zero;
                    cover.SetActive(false);
                    var itemUnderMouse = GetInventoryItemUnderMouse();
                    if (itemUnderMouse != null)
                    {
                        sortTargetItemModel = itemUnderMouse.Model;
                        var rt = itemUnderMouse.RectTransform;
                        Vector2 localPoint;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, Input.mousePosition, cam, out localPoint);
                        // The side follows the pointer's local x in the item rect: with width 100,
                        // x 30 gives BeforeItem and x 70 gives AfterItem. AfterItem moves the
                        // indicator by width times world x scale; BeforeItem turns it 180 degrees
                        // about y.
                        sortTargetMode = localPoint.x < rt.rect.width / 2f ? SortTargetModes.BeforeItem : SortTargetModes.AfterItem;
                        var position = rt.position;
                        if (sortTargetMode == SortTargetModes.AfterItem)
                        {
                            position += new Vector3(rt.rect.width * rt.lossyScale.x, 0, 0);
                            sortPlaceIndicator.transform.localEulerAngles = Vector3.zero;
                        }
                        else
                        {
                            sortPlaceIndicator.transform.localEulerAngles = new Vector3(0, 180, 0);
                        }

                        sortPlaceIndicator.transform.position = position;
                        sortPlaceIndicator.transform.localScale = rt.lossyScale;
                        sortPlaceIndicator.SetActive(true);
                    }

                    cover.SetActive(true);
                }
                else
                {
                    // Outside the viewport the drop target is cleared, and speed changes only on
                    // frames with vertical movement. The checks treat local y 0 as the top edge
                    // and -height as the bottom: with factor 10, a pointer 20 above gives velocity
                    // (0, -200), one 15 below the bottom gives (0, 150), and anything between
                    // stops the scroll.
                    sortTargetItemModel = null;
                    sortPlaceIndicator.SetActive(false);
                    if (System.Math.Abs(mouseDelta.y) > float.Epsilon)
                    {
                        Vector2 localPoint;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(viewport, Input.mousePosition, cam, out localPoint);
                        if (localPoint.y > 0)
                            bindings.ScrollRect.velocity = Vector2.down * (localPoint.y * scrollVelocityFactor);
                        else if (-localPoint.y > viewportRect.height)
                            bindings.ScrollRect.velocity = Vector2.up * ((-localPoint.y - viewportRect.height) * scrollVelocityFactor);
                        else
                            bindings.ScrollRect.velocity = Vector2.zero;
                    }
                }
            }
        }

        private void HandleMouseButtonUp()
        {
            AbortSortBeginCoroutine();

            if (draggingItem != null)
            {
                if (sortTargetItemModel != null)
                {
                    if (sortTargetItemModel != originalDragItemModel)
                    {
                        // Only items tagged with the active tab, ordered by SortNumber, are
                        // reordered. With [A, B, C, D] and A dropped after B, the old index is 0,
                        // the list becomes [B, C, D], the target index is 0 plus 1, and A goes in
                        // at 1 for [B, A, C, D]; A dropped before B gives new index 0, equal to
                        // the old one, so nothing is saved.
                        var tabTag = inventoryModel.ActiveTabTag;
                        var newSortList = inventoryModel
                            .GetAllItems()
                            .Where(model => model.CheckTag(tabTag))
                            .OrderBy(model => model.SortNumber)
                            .ToList();
                        var index = newSortList.FindIndex(model => model == originalDragItemModel);
                        newSortList.Remove(originalDragItemModel);
                        var newIndex = newSortList.FindIndex(model => model == sortTargetItemModel);
                        if (sortTargetMode == SortTargetModes.AfterItem)
                            newIndex++;
                        if (newIndex != index)
                        {
                            newSortList.Insert(newIndex, originalDragItemModel);
                            // The UI stays blocked until the save callback runs, which unblocks it
                            // and tells every IInventoryReloadResponder to reload.
                            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
                            Convergence.Ask<InventoryDataTransceiver>().SaveSorting(tabTag, newSortList.Select(model => model.Id).ToList(), ()=>
                            {
                                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                                Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
                            });
                        }
                    }
                }

                // Cleanup runs whether or not anything was saved: the copy goes back to the pool,
                // and the scroll view's dragging and deceleration are restored.
                itemsFactory.ReturnItemToPool(draggingItem);
                draggingItem = null;
                bindings.ScrollRect.IgnoreDragging = false;
                bindings.ScrollRect.decelerationRate = originalDecelerationRate;
                cover.SetActive(false);
                sortPlaceIndicator.SetActive(false);
                sortTargetItemModel = null;
            }
        }

        /// <summary>
        /// Also re-enables scroll dragging, for the case where the press had already turned into a
        /// drag.
        /// </summary>
        private void AbortSortBeginCoroutine()
        {
            if (sortBeginCoroutine != null)
            {
                StopCoroutine(sortBeginCoroutine);
                sortBeginCoroutine = null;
                bindings.ScrollRect.IgnoreDragging = false;
            }
        }

        /// <summary>
        /// Destroys the cover made in Start and unregisters the per-frame function, so it stops
        /// running once this component is gone.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (cover != null)
                Destroy(cover);
            if (myUpdate != null)
                myUpdate.UnregisterUpdateFunction(MyUpdate);
        }

        private enum SortTargetModes
        {
            BeforeItem,
            AfterItem,
        }
    }
}
