/*
 * Binds DrillModel's streams to the drilling window UI. The both-ready flag toggles _orangeThingy
 * and money-awaiting drives _payingEnabled. Statuses fill in the nicknames, and the first status
 * also activates the window objects and sets the inventory request variant. Item add and remove
 * events place or release pooled item views. Each subscription is created only when its handle is
 * null and is disposed and cleared in Deinitialize, so repeated Initialize calls do not stack
 * handlers. _currentItems mirrors the views on screen and feeds the count text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using UniRx;
using UnityEngine.Events;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using TMPro;
using Object = UnityEngine.Object;

namespace VelroLix.Drill
{
    public class DrillPresenter : TradelikePresenter
    {
        [SerializeField]
        private BoolUnityEvent _payingEnabled;
        [SerializeField]
        private TextMeshProUGUI _contractorNickText;
        [SerializeField]
        private TextMeshProUGUI _clientNickText;
        [SerializeField]
        private TextMeshProUGUI _drillsCountText;
        [SerializeField]
        private RectTransform _drilledItemRect;
        [SerializeField]
        private RectTransform _drillBitsRect;
        [SerializeField]
        private GameObject[] _gos;
        [SerializeField]
        private GameObject _orangeThingy;

        private IItemsFactory _itemsFactory;
        private bool? _currentIsOurs;
        private IDisposable _moneyAwaitingCT;
        private IDisposable _statusesCT;
        private IDisposable _itemCT;
        private IDisposable _drillBitsCT;
        private IDisposable _bothAreReadyCT;
        /// <summary>
        /// Views currently placed in either rect; removal looks them up by item model id.
        /// </summary>
        private List<ItemWrapper> _currentItems = new List<ItemWrapper>();
        
        public override void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            base.Initialize(onFinishCallback, arguments);
            if (_bothAreReadyCT == null) _bothAreReadyCT = _model.BothAreReady.Subscribe(value => _orangeThingy.SetActive(value));
            // The casts assume _model is a DrillModel.
            if (_moneyAwaitingCT == null) _moneyAwaitingCT = (_model as DrillModel).MoneyAwaiting.Subscribe(_payingEnabled.Invoke);
            // Skips the initial null held by the model's status property before the first status
            // arrives.
            if (_statusesCT == null) _statusesCT = (_model as DrillModel).Statuses.Where(s => s != null).Subscribe(onStatus);
            _itemsFactory = _convergence.Value.Ask<IItemsFactory>();
            if (_itemCT == null) _itemCT = (_model as DrillModel).ItemAdded.Subscribe(obj =>
            {
                var (model, isMine) = obj;
                Debug.Log($"Added: {model.Title}");
                // Titles containing the fixed substring go to the drill bits rect, and all others
                // go to the drilled item rect. The ownership flag decides whether the view reacts
                // to clicks.
                var isDrillBit = model.Title.Contains("сверл");
                var itemView = getItemView(model, isDrillBit ? _drillBitsRect : _drilledItemRect, isMine);
                _currentItems.Add(itemView);
                // The count is recomputed over all current views, so two matching views plus one
                // other item shows "x 2".
                _drillsCountText.text = $"x {_currentItems.Where(i => i.Item.Model.Title.Contains("сверл")).Count()}";
            });
            if (_drillBitsCT == null) _drillBitsCT = (_model as DrillModel).ItemRemoved.Subscribe(oldItem =>
            {
                Debug.Log($"Removed: {oldItem.Title}");
                // Only the first view with the removed id is released, and an unknown id is
                // ignored.
                var items = _currentItems.Where(item => item.Item.Model.Id == oldItem.Id);
                if (!items.Any()) return;
                var itemView = items.First();
                // The click handler is detached before the item goes back to the pool, so a reused
                // item does not carry it.
                itemView.OnClick -= ReturnItemToInventory;
                _itemsFactory.ReturnItemToPool(itemView.Item);
                _currentItems.Remove(itemView);
                _drillsCountText.text = $"x {_currentItems.Where(i => i.Item.Model.Title.Contains("сверл")).Count()}";
            });
        }

        /// <summary>
        /// Takes an item from the pool, parents it under the given rect, and resets its position,
        /// rotation and offsets. It then sets the size to 55 by 55 through sizeDelta.
        /// </summary>
        private ItemWrapper getItemView(IItemModel model, Transform parent, bool subscribe)
        {
            var item = _itemsFactory.ProduceRegularItemFromPool();
            item.Model = model;
            item.GameObject.transform.SetParent(parent);
            item.GameObject.transform.localPosition = Vector3.zero;
            item.GameObject.transform.localRotation = Quaternion.identity;
            var rectTransform = item.GameObject.GetComponent<RectTransform>();
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
            rectTransform.sizeDelta = Vector2.one * 55;
            var result = new ItemWrapper(item);
            if (subscribe) result.OnClick += ReturnItemToInventory;
            return result;
        }

        private void onStatus(DrillStatusModel newStatus)
        {
            // An inactive first object marks the first status; activating every object in _gos
            // makes later statuses skip this block. _gos must be non-empty.
            if (!_gos[0].activeSelf)
            {
                for (int i = 0; i < _gos.Length; i++) _gos[i].SetActive(true);
                var inventoryController = _convergence.Value.Ask<IInventoryController>();
                // Contractors get the performer variant and clients get the customer variant.
                inventoryController.RequestVariant =
                            newStatus.We.IsContractor
                                ? InventoryRequestVariants.CustomDrillingPerformer
                                : InventoryRequestVariants.CustomDrillingCustomer;
                subscribeOnInventory();
            }
            // Nicknames are refreshed on every status, not just the first.
            _contractorNickText.text = newStatus.ContractorUser.Name;
            _clientNickText.text = newStatus.ClientUser.Name;
        }

        public override void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Runs the base teardown, then disposes each subscription and nulls its handle so the
            // next Initialize recreates it.
            base.Deinitialize(onFinishCallback, arguments);
            _moneyAwaitingCT?.Dispose();
            _moneyAwaitingCT = null;
            _itemCT?.Dispose();
            _itemCT = null;
            _drillBitsCT?.Dispose();
            _drillBitsCT = null;
            _bothAreReadyCT?.Dispose();
            _bothAreReadyCT = null;
            _statusesCT?.Dispose();
            _statusesCT = null;
            _itemsFactory = null;
        }
    }
}
