/*
 * Lays a sub-set's items out as a grid beneath slot icons. Each slot index that has items becomes
 * a column, each of its items goes into the next row, and placeholder objects pad the rows so
 * columns line up. Rows, placeholders and items come from pools and are all returned at the start
 * of every UpdateView. Arrow buttons shift the grid by 60 units, and their images being enabled
 * doubles as the visibility flag. A long press on an item raises OnItemInfoButtonClicked with its
 * model.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UnityEngine;
using UnityEngine.UI;
using static ZenbeRix.Common.Universal.Shortcuts;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsDescriptionItemsCompound : MonoBehaviour
    {
        [SerializeField] private Button _toLeftButton;
        [SerializeField] private Button _toRightButton;
        [SerializeField] private Button _toUpButton;
        [SerializeField] private Button _toDownButton;

        /// <summary>
        /// One icon per slot index. Their count limits the indexes scanned, so an item whose Slots
        /// falls outside 0 to count-1 is never placed.
        /// </summary>
        [SerializeField] private List<Image> _slotsIcons;
        [SerializeField] private RectTransform _slotsContent;
        [SerializeField] private ScrollRect _itemRowScrollRect;
        [SerializeField] private RectTransform _itemRowViewport;
        [SerializeField] private RectTransform _itemRowParent;
        [SerializeField] private BonusSetsItemsRow _itemRowPrototype;
        [SerializeField] private GameObject _falseItemPrototype;

        public event Action<IItemModel> OnItemInfoButtonClicked;
        
        /// <summary>
        /// Everything taken from pools, kept so the next UpdateView can return it.
        /// </summary>
        private List<IItem> _items = new List<IItem>();
        private List<BonusSetsItemsRow> _itemRows = new List<BonusSetsItemsRow>();
        private List<GameObject> _falseItems = new List<GameObject>();
        private int _slotsIconsCount;

        private void Awake()
        {
            _slotsIconsCount = _slotsIcons.Count;
            
            // Left passes +1, which raises x to reveal earlier columns; right passes -1.
            _toLeftButton.onClick.AddListener(() => MoveItemsHorizontal(1));
            _toRightButton.onClick.AddListener(() => MoveItemsHorizontal(-1));

            // Up passes +1, which lowers y; down passes -1, which raises it.
            _toUpButton.onClick.AddListener(() => MoveItemsVertical(1));
            _toDownButton.onClick.AddListener(() => MoveItemsVertical(-1));

            _itemRowScrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
            
            // Registered for pooling here and unregistered in OnDestroy.
            Shortcuts.Pool.RegisterPrefab(_itemRowPrototype);
            Shortcuts.Pool.RegisterPrefab(_falseItemPrototype);
        }

        private void OnDestroy()
        {
            Shortcuts.Pool.UnregisterPrefab(_itemRowPrototype);
            Shortcuts.Pool.UnregisterPrefab(_falseItemPrototype);
        }

        public void UpdateView(Dictionary<BonusSetsXmlStructures.BonusSubSetItem, IItemModel> items)
        {
            _items.ForEach((item) => ItemsFactory.ReturnItemToPool(item));
            _items.Clear();
            _itemRows.ForEach((row) =>
            {
                Shortcuts.Pool.CollectUnityObjectToPool(row);
            });
            _itemRows.Clear();
            _falseItems.ForEach((item) => Shortcuts.Pool.CollectUnityObjectToPool(item));
            _falseItems.Clear();
            _toLeftButton.image.enabled = false;
            _toRightButton.image.enabled = false;
            _toUpButton.image.enabled = false;
            _toDownButton.image.enabled = false;
            _slotsIcons.ForEach((slot) => slot.gameObject.SetActive(false));

            // For each slot i, the items with Slots == i fill rows 0, 1, 2 and so on, creating
            // rows as needed. Each row is padded with placeholders to shownSlots children first,
            // so the item lands in this slot's column. For example, slot 0 with two items fills
            // rows 0 and 1 in column 0. Slot 2 with one item then goes into row 0 at column 1.
            int rowIndex = 0;
            int shownSlots = 0;
            for (int i = 0; i < _slotsIconsCount; i++)
            {
                rowIndex = 0;
                foreach (var pair in items)
                {
                    if (pair.Key.Slots != i) continue;
                    if (rowIndex >= _itemRows.Count)
                    {
                        _itemRows.Add(Shortcuts.Pool.TakeFromPool(_itemRowPrototype, _itemRowParent));
                    }

                    while (_itemRows[rowIndex].Content.childCount < shownSlots)
                    {
                        _falseItems.Add(Shortcuts.Pool.TakeFromPool(_falseItemPrototype, _itemRows[rowIndex].Content));
                    }

                    var item = ItemsFactory.ProduceRegularItemFromPool(_itemRows[rowIndex].Content);
                    item.Model = pair.Value;
                    // An item with Amount "0" is shown as a ghost.
                    item.Model.IsGhost = pair.Key.Amount == "0";
                    item.View.OnLongPressPreprocess += (pd) =>
                    {
                        // The pointer event is consumed before the item's model is raised.
                        pd.Use();
                        OnItemInfoButtonClicked?.Invoke(item.Model);
                    };
                    _items.Add(item);

                    rowIndex++;
                }

                if (rowIndex > 0)
                {
                    _slotsIcons[i].gameObject.SetActive(true);
                    shownSlots++;
                }
            }

            // Row 0 receives an item for every shown slot, so it is the longest row. The loop
            // below pads the other rows to its length.
            int rows = _itemRows.Count;

            for (int i = 1; i < rows; i++)
            {
                while (_itemRows[i].Content.childCount < _itemRows[0].Content.childCount)
                {
                    _falseItems.Add(Shortcuts.Pool.TakeFromPool(_falseItemPrototype, _itemRows[i].Content));
                }
            }

            // The grid is reset to its start; more than 8 columns do not fit, so then only the right
            // arrow shows.
            _itemRows.ForEach((row) => row.Content.localPosition = Vector3.zero);
            _slotsContent.localPosition = Vector3.zero;
            _itemRowParent.localPosition = Vector3.zero;
            if (rows > 0 && _itemRows[0].Content.childCount > 8)
            {
                _toRightButton.image.enabled = true;
            }

            // Two rows or fewer keep the down arrow hidden.
            if (rows > 2)
            {
                _toDownButton.image.enabled = true;
            }
        }

        /// <summary>
        /// Reads row 0's x so that all rows and the slot strip move together. The right arrow stays
        /// while |newX| is below the content width minus the viewport width. For example, with
        /// content 600 and viewport 480, two right clicks give newX -120, and the right arrow
        /// hides.
        /// </summary>
        private void MoveItemsHorizontal(int direction)
        {
            Vector3 position = _itemRows[0].Content.localPosition;
            float newX = position.x + direction * 60;

            _itemRows.ForEach((row) => row.Content.localPosition = new Vector3(newX, 0, 0));
            _slotsContent.localPosition = new Vector3(newX, 0, 0);
            
            _toLeftButton.image.enabled = newX < 0;
            _toRightButton.image.enabled = Math.Abs(newX) < _itemRows[0].Content.rect.width - _itemRows[0].Vewport.rect.width;
        }

        /// <summary>
        /// Down raises y by 60. Up shows once y exceeds 1, and down shows while |y| is below the
        /// parent height minus the viewport height.
        /// </summary>
        private void MoveItemsVertical(int direction)
        {
            Vector3 position = _itemRowParent.localPosition;
            float newY = position.y - direction * 60;

            _itemRowParent.localPosition = new Vector3(0,  newY, 0);
            
            _toUpButton.image.enabled = newY > 1;
            _toDownButton.image.enabled = Math.Abs(newY) < _itemRowParent.rect.height - _itemRowViewport.rect.height;
        }

        /// <summary>
        /// Dragging the scroll rect recomputes the vertical arrow flags from the actual position.
        /// </summary>
        private void OnScrollRectValueChanged(Vector2 value)
        {
            _toUpButton.image.enabled = _itemRowParent.localPosition.y > 1;
            _toDownButton.image.enabled =
                Math.Abs(_itemRowParent.localPosition.y) < _itemRowParent.rect.height - _itemRowViewport.rect.height;
        }
    }
}
