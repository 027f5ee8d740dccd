/*
 * Lets the user reorder the items of a scrollable container by long-pressing one item and dragging
 * a copy of it onto another item while the sort toggle is on. A per-frame function registered in
 * Start polls the mouse. A press starts a coroutine that, if the pointer is still over an item of
 * this container after 0.4 s, spawns a pooled drag copy and freezes the scroll rect. Moves then
 * drag the copy and pick a before/after target, or auto-scroll when the pointer leaves the
 * viewport. Release computes the new order and saves it through the container.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UnityEngine.EventSystems;
using Prividex.Code.Abstractions.SortableItemsContainer;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.Utils;
using UnityEngine.UI;
using com.rensavik.Unity.MyUpdate.Abstractions;

namespace Prividex.Code.Modules.UI.ItemsContainerSorting
{
    internal class ItemsContainerSorting : ConvergedMonoBehaviour
    {
        [SerializeField] private AbstractSortableItemsContainer itemsContainer;
        /// <summary>
        /// Converts the pointer's distance past a viewport edge into scroll velocity, e.g. 30 units
        /// past with factor 10 gives a speed of 300.
        /// </summary>
        [SerializeField, Range(1, 50)] private int scrollVelocityFactor = 10;
        [SerializeField] private GameObject sortPlaceIndicatorPrefab;

        [SerializeField]
        private Toggle sortToggle;

        [SerializeField]
        private MyScrollRect scrollRect;

        private WaitForSeconds delay;
        private Camera cam;
        private Vector3 lastMousePosition;
        /// <summary>
        /// Non-null exactly while a sort drag is in progress; the move, release and destroy
        /// handlers all key off it.
        /// </summary>
        private IItem draggingItem;
        private Coroutine sortBeginCoroutine;
        private IItemsFactory itemsFactory;
        private Vector3 mouseDelta;
        private GameObject dragLayer;
        /// <summary>
        /// Viewport size captured once in Start; its height is the lower auto-scroll threshold.
        /// </summary>
        private Rect viewportRect;
        private RectTransform viewport;
        private float originalDecelerationRate;
        /// <summary>
        /// Target chosen on the last move inside the viewport; null on release means no reordering
        /// happens.
        /// </summary>
        private IItemModel sortTargetItemModel;
        private SortTargetModes sortTargetMode;
        private IItemModel originalDragItemModel;
        /// <summary>
        /// Transparent full-layer image shown during a drag; it is briefly disabled whenever items
        /// underneath must be raycast.
        /// </summary>
        private GameObject cover;
        private GameObject sortPlaceIndicator;
        private IMyUpdateRegistry myUpdate;

        protected void Start()
        {
            // The toggle pushes sort mode into the container and retags every item, so item views
            // can react to the mode.
            sortToggle.onValueChanged.AddListener(
                delegate (bool value)  
                {
                    itemsContainer.IsSortModeOn = value;
                    UpdateSortTags(itemsContainer.GetAllItems());
                }
            );

            // A filter becoming active forces sort mode off, and newly added items get the current
            // sort-mode tag.
            itemsContainer.OnAnyFilterChange += HandleAnyFilterChange;
            itemsContainer.OnItemsAdded += UpdateSortTags;
            cam = Convergence.Ask<IMainCameraGetter>().GetMainCamera();
            dragLayer = Convergence.Ask<IUiLayerGetter>().GetItemsDraggingLayer();
            itemsFactory = Convergence.Ask<IItemsFactory>();
            delay = new WaitForSeconds(0.4f);
            lastMousePosition = Input.mousePosition;
            viewport = scrollRect.viewport;
            viewportRect = viewport.rect;
            originalDecelerationRate = scrollRect.decelerationRate;
            // Scrolling by drag or wheel during the long-press window cancels it, so a scroll
            // gesture never turns into a sort.
            scrollRect.OnMyBeginDrag += AbortSortBeginCoroutine;
            scrollRect.OnMyScrollWheel += AbortSortBeginCoroutine;
            sortPlaceIndicator = Instantiate(sortPlaceIndicatorPrefab, dragLayer.transform, false);
            sortPlaceIndicator.SetActive(false);
            // Основной слой для получения событий. Необходим, пока сильно глючит scrollRect
            cover = new GameObject();
            cover.SetActive(false);
            cover.transform.SetParent(dragLayer.transform, false);
            // Anchors 0..1 with zero sizeDelta stretch the cover over the whole drag layer; a
            // clear Image is invisible yet still a raycast target.
            var rect = cover.AddComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = new Vector2(1, 1);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = Vector2.zero;
            var image = cover.AddComponent<Image>();
            image.color = Color.clear;
            myUpdate = Convergence.Ask<IMyUpdateRegistry>();
            // Input is handled through the update registry rather than Unity's Update; OnDestroy
            // unregisters it.
            myUpdate.RegisterUpdateFunction(MyUpdate);
            UpdateSortTags(itemsContainer.GetAllItems());
        }

        private void HandleAnyFilterChange()
        {
            // SetIsOnWithoutNotify bypasses the toggle listener, so the container flag and the
            // tags are updated by hand here.
            if (itemsContainer.IsAnyFilterActive && sortToggle.isOn)
            {
                sortToggle.SetIsOnWithoutNotify(false);
                itemsContainer.IsSortModeOn = false;
                UpdateSortTags(itemsContainer.GetAllItems());
            }
        }

        private void UpdateSortTags(List<IItemModel> itemModels)
        {
            // The tag value comes from the toggle, not from the container's flag.
            itemModels.ForEach(itemModel => itemModel.SetTag(ItemTags.SortMode, sortToggle.isOn));
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                // A pending long-press is dropped when focus is lost, so a press whose release
                // went unseen does not start a drag later.
                AbortSortBeginCoroutine();
            }
        }

        private void MyUpdate()
        {
            // Movement is applied before release in the same frame, so the drop uses this frame's
            // pointer position and target.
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
            // Sorting needs the component active, the toggle on and no filter, since the order
            // would otherwise apply to a partial list.
            if (gameObject.activeInHierarchy && sortToggle.isOn && !itemsContainer.IsAnyFilterActive)
            {
                sortBeginCoroutine = StartCoroutine(SortBeginCoroutine());
            }
        }

        private IEnumerator SortBeginCoroutine()
        {
            yield return delay;
            // The drag starts only if, after the delay, the pointer is still inside the viewport
            // and over an item of this container.
            if (IsMouseInsideScrollViewport)
            {
                var originalDragItem = GetContainerItemUnderMouse();
                if (originalDragItem != null)
                {
                    OpenUrl.Disarm();
                    originalDragItemModel = originalDragItem.Model;
                    scrollRect.IgnoreDragging = true;
                    // A deceleration rate of 1 stops velocity from decaying, so the auto-scroll
                    // speed set in HandleMouseMove holds until changed.
                    scrollRect.decelerationRate = 1;
                    // The copy is built from a shallow clone of the model, so the original item
                    // stays in the list while being dragged.
                    draggingItem =
                        itemsFactory.ProduceDragItemFromPool(originalDragItemModel.CloneCurrentShallow(),
                            dragLayer.transform);
                    // The original's world scale becomes the copy's local scale, and the copy
                    // starts at the original's world position.
                    draggingItem.Transform.localScale = originalDragItem.Transform.lossyScale;
                    draggingItem.GameObject.transform.position = originalDragItem.GameObject.transform.position;
                    cover.SetActive(true);
                }
            }
        }

        private IItem GetContainerItemUnderMouse()
        {
            var results = new List<RaycastResult>();
            PointerEventData eventData = new PointerEventData(EventSystem.current)
            {
                position = Input.mousePosition
            };
            EventSystem.current.RaycastAll(eventData, results);
            if (results.Any())
            {
                // Only the topmost hit counts, and its parent item must belong to this container.
                var gameObject = results.First().gameObject;
                var item = gameObject.GetComponentInParent<IItem>();
                if (item != null && itemsContainer.GetAllItems().Contains(item.Model))
                {
                    return item;
                }
            }

            return null;
        }

        private bool IsMouseInsideScrollViewport => RectTransformUtility.RectangleContainsScreenPoint(scrollRect.viewport,
            new Vector2(Input.mousePosition.x, Input.mousePosition.y), cam);

        private void HandleMouseMove()
        {
            mouseDelta = Input.mousePosition - lastMousePosition;
            lastMousePosition = Input.mousePosition;
            if (draggingItem != null)
            {
                // The copy follows the raw screen-space mouse delta, applied to its local
                // position.
                draggingItem.GameObject.transform.localPosition += mouseDelta;
                if (IsMouseInsideScrollViewport)
                {
                    scrollRect.velocity = Vector2.zero;
                    // The cover is hidden so the raycast below reaches the items, then shown again
                    // after the target is found.
                    cover.SetActive(false);
                    IItem targetItem = GetContainerItemUnderMouse();
                    if (targetItem != null)
                    {
                        sortTargetItemModel = targetItem.Model;
                        var targetRectTransform = targetItem.RectTransform;
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(targetRectTransform,
                            Input.mousePosition, cam, out Vector2 localPoint);
                        // A local x below half the width picks BeforeItem, e.g. x 30 on a 100-wide
                        // item; 70 picks AfterItem.
                        sortTargetMode = localPoint.x < targetRectTransform.rect.width / 2
                            ? SortTargetModes.BeforeItem
                            : SortTargetModes.AfterItem;
                        var position = targetRectTransform.position;
                        if (sortTargetMode == SortTargetModes.AfterItem)
                        {
                            // For AfterItem the indicator moves right by the item's on-screen
                            // width; for BeforeItem it is mirrored about Y instead.
                            position += new Vector3(
                                targetRectTransform.rect.width *
                                targetRectTransform.lossyScale.x, 0, 0);
                            sortPlaceIndicator.transform.localEulerAngles = Vector3.zero;
                        }
                        else
                        {
                            sortPlaceIndicator.transform.localEulerAngles = 180 * Vector3.up;
                        }

                        sortPlaceIndicator.transform.position = position;
                        sortPlaceIndicator.transform.localScale = targetRectTransform.lossyScale;
                        sortPlaceIndicator.SetActive(true);
                    }

                    cover.SetActive(true);
                }
                else
                {
                    // Leaving the viewport clears the target, so releasing out there leaves the
                    // order unchanged.
                    sortTargetItemModel = null;
                    sortPlaceIndicator.SetActive(false);
                    // Auto-scroll speed is recomputed only on frames with vertical movement;
                    // otherwise the non-decaying velocity keeps scrolling.
                    if (Math.Abs(mouseDelta.y) > float.Epsilon)
                    {
                        RectTransformUtility.ScreenPointToLocalPointInRectangle(viewport,
                            Input.mousePosition, cam, out var localPoint);
                        if (localPoint.y > 0)
                        {
                            // Here y > 0 counts as above the viewport: y 20 with factor 10 scrolls
                            // down at 200; below uses the overshoot past the height, e.g. -540 on
                            // a 500 height gives up at 400.
                            scrollRect.velocity = Vector2.down * (localPoint.y * scrollVelocityFactor);
                        }
                        else if (-localPoint.y > viewportRect.height)
                        {
                            scrollRect.velocity =
                                Vector2.up * ((-localPoint.y - viewportRect.height) * scrollVelocityFactor);
                        }
                        else
                        {
                            scrollRect.velocity = Vector2.zero;
                        }
                    }
                }
            }
        }

        private void HandleMouseButtonUp()
        {
            AbortSortBeginCoroutine();
            if (draggingItem != null)
            {
                // Если сортировка произошла, а не просто перетаскивание из одного контейнера в другой
                if (sortTargetItemModel != null && sortTargetItemModel != originalDragItemModel)
                {
                    // With order A B C D and B dragged: onto C before, the index in A C D is 1,
                    // equal to B's old index, so nothing is saved; onto C after it is 2, giving A
                    // C B D.
                    List<IItemModel> sortedModels = itemsContainer.GetAllItems().OrderBy(model => model.SortNumber)
                        .ToList();
                    int originalDragItemIndex = sortedModels.FindIndex(model => model == originalDragItemModel);
                    sortedModels.Remove(originalDragItemModel);
                    int targetIndex = sortedModels.FindIndex(model => model == sortTargetItemModel);
                    if (sortTargetMode == SortTargetModes.AfterItem)
                    {
                        targetIndex++;
                    }

                    if (targetIndex != originalDragItemIndex)
                    {
                        sortedModels.Insert(targetIndex, originalDragItemModel);
                        // The global preloader stays up until the container's save callback fires.
                        Convergence.Ask<IGlobalPreloader>().LoadBegin();
                        itemsContainer.SaveSorting(sortedModels.Select(model => model.Id).ToList(),
                            () => { Convergence.Ask<IGlobalPreloader>().LoadEnd(); }
                        );
                    }
                }

                // Cleanup runs after every drag, whether or not an order was saved, restoring
                // normal scrolling and hiding the helpers.
                itemsFactory.ReturnItemToPool(draggingItem);
                draggingItem = null;
                scrollRect.IgnoreDragging = false;
                scrollRect.decelerationRate = originalDecelerationRate;
                cover.SetActive(false);
                sortPlaceIndicator.SetActive(false);
                sortTargetItemModel = null;
            }
        }

        private void AbortSortBeginCoroutine()
        {
            if (sortBeginCoroutine != null)
            {
                StopCoroutine(sortBeginCoroutine);
                sortBeginCoroutine = null;
                scrollRect.IgnoreDragging = false;
            }
        }

        /// <summary>
        /// Releases what Start created: the update registration, a live drag copy, the indicator
        /// and the cover.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            myUpdate?.UnregisterUpdateFunction(MyUpdate);
            if (draggingItem != null)
            {
                itemsFactory.ReturnItemToPool(draggingItem);
                draggingItem = null;
            }

            if (sortPlaceIndicator != null)
            {
                Destroy(sortPlaceIndicator);
                sortPlaceIndicator = null;
            }

            if (cover != null)
            {
                Destroy(cover);
                cover = null;
            }
        }
        
        /// <summary>
        /// Which side of the target item the dragged item is inserted on.
        /// </summary>
        private enum SortTargetModes
        {
            BeforeItem,
            AfterItem
        }
    }
}
