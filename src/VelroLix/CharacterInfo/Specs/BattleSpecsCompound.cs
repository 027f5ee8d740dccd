/*
 * Shows battle specs as a virtualized list of pooled rows with sortable columns. SetModel keeps
 * only items whose Total is above zero and sizes the OptimizedList to that count. Update asks the
 * list to recheck visibility every frame. OnOptimizedListElementStateChange takes a row from the
 * pool for each index that becomes visible and returns it when the index is hidden, tracking live
 * rows in _itemsShowing. SetNewOrder picks the sort column and direction, and reorder sorts the
 * stored model, then rebuilds everything through HandleUiClose and SetModel.
 */
using System.Collections.Generic;
using System.Linq;
using VelroLix.Common.UI.OptimizedList;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Interfaces.UI;

namespace VelroLix.CharacterInfo.Specs
{
    internal class BattleSpecsCompound : ConvergedMonoBehaviour, IUiCloseHandler
    {
        [SerializeField]
        private RectTransform _elementsParent;

        [SerializeField]
        private OptimizedList _optimizedList;

        [SerializeField]
        private GameObject _itemPrefab;

        [SerializeField]
        private Sprite _arrowDown;

        [SerializeField]
        private Sprite _arrowUp;

        [SerializeField]
        private Color _arrowInactiveColor = new Color(1f, 1f, 1f, 0.375f);

        [SerializeField]
        private Image _orderByCaptionButtonImage;

        [SerializeField]
        private Image _orderByPersButtonImage;

        [SerializeField]
        private Image _orderByEquipButtonImage;

        [SerializeField]
        private Image _orderByBonusButtonImage;

        [SerializeField]
        private Image _orderByEnhancementButtonImage;

        [SerializeField]
        private Image _orderByTotalButtonImage;

        private const string BattleSpecsCompoundItemPrefab = "BattleSpecsCompoundItemPrefab";
        private BattleSpecColumn _currentOrderingColumn;
        private bool _orderByDescending;
        private SpecsModel _battleSpecsModel;
        /// <summary>
        /// Maps each list index to the row now shown for it; an index must be hidden before it is
        /// shown again, since Add throws on a duplicate key.
        /// </summary>
        private Dictionary<int, GameObject> _itemsShowing = new Dictionary<int, GameObject>();
        /// <summary>
        /// Indices from the OptimizedList refer to this filtered array, not to the model's full
        /// Items array.
        /// </summary>
        private Item[] _nonZeroSpecs;
        private IPool _pool;


        public void SetNewOrder(BattleSpecColumnHolder holder)
        {
            // Clicking the active column flips the direction; picking a different column starts in
            // ascending order.
            if (_currentOrderingColumn == holder.Column)
                _orderByDescending = !_orderByDescending;
            else
            {
                _currentOrderingColumn = holder.Column;
                _orderByDescending = false;
            }

            updateOrderButtons();
            reorder();
        }

        private long orderKeySelector(Item item)
        {
            // Caption ordering compares only the first character's code, so "Armor" and "Attack"
            // tie. OrderBy is stable, so tied items keep their previous relative order.
            switch (_currentOrderingColumn)
            {
                case BattleSpecColumn.Caption:
                    return item.Text[0];
                case BattleSpecColumn.Pers:
                    return item.Pers;
                case BattleSpecColumn.Equip:
                    return item.Equip;
                case BattleSpecColumn.Bonuses:
                    return item.Bonus;
                case BattleSpecColumn.Enhancements:
                    return item.Power;
                case BattleSpecColumn.Total:
                    return item.Total;
                default:
                    return item.Text[0];
            }
        }

        private void reorder()
        {
            // Kept in a local variable because HandleUiClose sets _battleSpecsModel to null before
            // SetModel receives the sorted model back.
            var model = _battleSpecsModel;
            // Sorts the full Items array, including zero-total items, which SetModel then filters
            // out again.
            model.Items = _orderByDescending
                ? model.Items.OrderByDescending(orderKeySelector).ToArray()
                : model.Items.OrderBy(orderKeySelector).ToArray();

            HandleUiClose();
            SetModel(model);
        }

        private void updateOrderButtons()
        {
            // Resets every header to an inactive down arrow, then highlights only the active
            // column; a descending sort shows the up arrow.
            _orderByCaptionButtonImage.sprite = _arrowDown;
            _orderByPersButtonImage.sprite = _arrowDown;
            _orderByEquipButtonImage.sprite = _arrowDown;
            _orderByBonusButtonImage.sprite = _arrowDown;
            _orderByEnhancementButtonImage.sprite = _arrowDown;
            _orderByTotalButtonImage.sprite = _arrowDown;

            _orderByCaptionButtonImage.color = _arrowInactiveColor;
            _orderByPersButtonImage.color = _arrowInactiveColor;
            _orderByEquipButtonImage.color = _arrowInactiveColor;
            _orderByBonusButtonImage.color = _arrowInactiveColor;
            _orderByEnhancementButtonImage.color = _arrowInactiveColor;
            _orderByTotalButtonImage.color = _arrowInactiveColor;


            switch (_currentOrderingColumn)
            {
                case BattleSpecColumn.Caption:
                    _orderByCaptionButtonImage.sprite = _orderByDescending ? _arrowUp : _arrowDown;
                    _orderByCaptionButtonImage.color = Color.white;
                    break;
                case BattleSpecColumn.Pers:
                    _orderByPersButtonImage.sprite = _orderByDescending ? _arrowUp : _arrowDown;
                    _orderByPersButtonImage.color = Color.white;
                    break;
                case BattleSpecColumn.Equip:
                    _orderByEquipButtonImage.sprite = _orderByDescending ? _arrowUp : _arrowDown;
                    _orderByEquipButtonImage.color = Color.white;
                    break;
                case BattleSpecColumn.Bonuses:
                    _orderByBonusButtonImage.sprite = _orderByDescending ? _arrowUp : _arrowDown;
                    _orderByBonusButtonImage.color = Color.white;
                    break;
                case BattleSpecColumn.Enhancements:
                    _orderByEnhancementButtonImage.sprite = _orderByDescending ? _arrowUp : _arrowDown;
                    _orderByEnhancementButtonImage.color = Color.white;
                    break;
                case BattleSpecColumn.Total:
                    _orderByTotalButtonImage.sprite = _orderByDescending ? _arrowUp : _arrowDown;
                    _orderByTotalButtonImage.color = Color.white;
                    break;
            }
        }

        internal void SetModel(SpecsModel battleSpecsModel)
        {
            Run();

            _battleSpecsModel = battleSpecsModel;
            // For example, totals of 3, 0 and 5 leave two items, so the list is initialized with 2
            // elements.
            _nonZeroSpecs = battleSpecsModel.Items.Where(i => i.Total > 0).ToArray();
            _pool = Convergence.Ask<IPool>();

            _optimizedList.Initialize(_nonZeroSpecs.Length, true);
            updateOrderButtons();
        }

        public void HandleUiClose()
        {
            // Expects SetModel to have run first, because _pool is assigned only there.
            foreach (var (_, element) in _itemsShowing)
            {
                _pool.CollectGameObjectToPool(element);
            }

            _itemsShowing.Clear();

            _battleSpecsModel = null;
            // The prefab type is unregistered here and registered again when a row next becomes
            // visible.
            if (_pool.IsPrefabTypeRegistered(BattleSpecsCompoundItemPrefab))
                _pool.UnregisterPrefabType(BattleSpecsCompoundItemPrefab);

            _nonZeroSpecs = null;
        }

        public void OnOptimizedListElementStateChange(OptimizedListElementState state)
        {
            // Ignores visibility events that arrive after HandleUiClose has cleared the data.
            if (_nonZeroSpecs == null)
                return;

            if (state.IsVisible)
            {
                if (!_pool.IsPrefabTypeRegistered(BattleSpecsCompoundItemPrefab))
                    _pool.RegisterPrefabType(BattleSpecsCompoundItemPrefab, _itemPrefab);

                var go = _pool.TakeFromPool(BattleSpecsCompoundItemPrefab);
                go.SetActive(true);
                var rowCompound = go.GetComponent<BattleSpecRowCompound>();
                rowCompound.SetModel(_nonZeroSpecs[state.Index]);

                var rect = go.GetComponent<RectTransform>();
                // Places the row at the list's computed y with a 14-unit inset on the right, then
                // sets its height to the element's height.
                rect.PutUnder(_elementsParent);
                rect.offsetMin = new Vector2(0, state.Rect.position.y);
                rect.offsetMax = new Vector2(-14, state.Rect.position.y);
                rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, state.Rect.size.y);

                // Even indices get a background, giving alternating stripes by list index.
                go.GetComponent<Image>().enabled = state.Index % 2 == 0;

                _itemsShowing.Add(state.Index, go);
            }
            else
            {
                // The dictionary indexer throws if this index was never shown.
                var go = _itemsShowing[state.Index];
                var compound = go.GetComponent<BattleSpecRowCompound>();
                // Deinitialize closes any open hint before the row is deactivated and pooled.
                compound.Deinitialize();
                go.SetActive(false);
                _pool.CollectGameObjectToPool(go);
                _itemsShowing.Remove(state.Index);
            }
        }

        /// <summary>
        /// Asks the list to recheck element visibility every frame.
        /// </summary>
        private void Update() => _optimizedList.UpdateElementsVisibility();
    }
}
