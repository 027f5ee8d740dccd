/*
 * Binds a TradelikeModel to the trade window. Initialize subscribes to the model's state,
 * readiness, confirmation and removed-item streams and wires the buttons to model commands.
 * Deinitialize disposes those handles and unhooks inventory clicks. While TudaSudaEnabled is true,
 * a click on an inventory item goes through the item picker and sends add_item. If
 * _messWithInventory is on, the item's local stack is then shrunk or removed. Removed models are
 * kept in _removedItemModels so that ReturnItemToInventory can put them back. The money button
 * opens one picker window at a time, sends the chosen amount and closes the window when the reply
 * passes.
 */
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Scripts.Extensions;
using com.rensavik.Unity.Convergence.Abstractions;
using TMPro;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace VelroLix
{
    public class TradelikePresenter : MonoBehaviour, IService
    {
        [SerializeField]
        private GameObject _waitingForOpponentView;
        [SerializeField]
        private GameObject _opponentCanceledView;
        [SerializeField]
        private GameObject _tradelikingView;
        [SerializeField]
        private Button[] _cancelTradelikingButtons;
        [SerializeField]
        private Button _readyButton;
        [SerializeField]
        private TextMeshProUGUI _readyButtonText;
        [SerializeField]
        private TextMeshProUGUI _weAreReadyText;
        [SerializeField]
        private TextMeshProUGUI _notWeAreReadyText;
        [SerializeField]
        private Color _readyColor;
        [SerializeField]
        private Color _notReadyColor;
        [SerializeField]
        private Button _moneyButton;
        [SerializeField]
        private Button _confirmButton;
        [SerializeField]
        protected ConvergenceConnectorValue _convergence;
        /// <summary>
        /// When false, Initialize leaves inventory clicks unhooked. subscribeOnInventory is
        /// protected so it can be called later.
        /// </summary>
        [SerializeField]
        private bool _subscribeOnInventoryOnInit = true;
        /// <summary>
        /// Gates every local inventory change and every _removedItemModels entry. With it off, only
        /// server requests are sent.
        /// </summary>
        [SerializeField]
        private bool _messWithInventory = true;
        [SerializeField]
        private MoneyPickerWindow _moneyPickerWindowPrefab;
        [SerializeField]
        protected TradelikeModel _model;
        [SerializeField]
        private ItemPickerUtility _itemPicker;
        [SerializeField]
        private BoolUnityEvent _confirmEnabled;

        /// <summary>
        /// Models taken out of the local inventory, kept so that ReturnItemToInventory can re-add
        /// the same model when no inventory entry with its id remains. It may hold several models
        /// with one id, and lookups take the first.
        /// </summary>
        private List<IItemModel> _removedItemModels = new List<IItemModel>();
        private MoneyPickerWindow _moneyPickerWindow;
        private IItemContextButtonClickNotifier _inventoryItemClickNotifier;
        private IDisposable _confirmCT;
        private IDisposable _statusesCT;
        private IDisposable _removedItemsCT;
        private IDisposable _readyButtonCT;
        private IDisposable _moneyButtonCT;
        private IDisposable _tudaSudaEnabledCT;
        private IDisposable _weAreReadyCT;
        private IDisposable _notWeReadyCT;
        private IDisposable _confirmButtonEnabledCT;
        private IDisposable[] _cancelTradelikingButtonsCts;

        /// <summary>
        /// Each subscription is made only while its handle is null, so a second Initialize call
        /// does not subscribe twice.
        /// </summary>
        public virtual void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            if (_statusesCT == null)
                _statusesCT = _model.CurrentState
                    .Subscribe(onStateCame);

            if (_removedItemsCT == null)
                _removedItemsCT = _model.ItemsRemovedFromInventory
                    .Subscribe(onItemRemovedFromInventory);
            if (_confirmButtonEnabledCT == null)
                _confirmButtonEnabledCT = _model.ConfirmationAwaiting
                    .Subscribe(_confirmEnabled.Invoke);
            if (_weAreReadyCT == null)
                _weAreReadyCT = _model.WeAreReady
                    .Subscribe(readiness =>
                    {
                        // The status text shows the current readiness. The button label offers the
                        // opposite action, so when ready it shows the not-ready string.
                        _weAreReadyText.text = readiness ?
                            _convergence.GetLocalizedString("Trade.I_ready") : _convergence.GetLocalizedString("Trade.I_not_ready");
                        _weAreReadyText.color = readiness ? _readyColor : _notReadyColor;
                        _readyButtonText.text = !readiness ?
                            _convergence.GetLocalizedString("Trade.I_ready") : _convergence.GetLocalizedString("Trade.I_not_ready");
                    });
            if (_notWeReadyCT == null)
                _notWeReadyCT = _model.TheyAreReady
                    .Subscribe(readiness =>
                    {
                        _notWeAreReadyText.text = readiness ?
                            _convergence.GetLocalizedString("Trade.I_ready") : _convergence.GetLocalizedString("Trade.I_not_ready");
                        _notWeAreReadyText.color = readiness ? _readyColor : _notReadyColor;
                    });
            // Each click toggles readiness. The model picks the direction from its current
            // _weAreReady value.
            if (_readyButtonCT == null)
                _readyButtonCT = _readyButton.OnClickAsObservable()
                    .Subscribe(_model.SwitchReadiness);
            if (_moneyButtonCT == null)
                _moneyButtonCT = _moneyButton.OnClickAsObservable()
                    .Subscribe(__ => onMoneyButtonClicked());
            if (_confirmCT == null)
                _confirmCT = _confirmButton.OnClickAsObservable()
                    .Subscribe(_model.Confirm);
            if (_cancelTradelikingButtonsCts == null)
            {
                // One handle per button, in the same order, so that Deinitialize can dispose each
                // one.
                _cancelTradelikingButtonsCts = new IDisposable[_cancelTradelikingButtons.Length];
                for (int i = 0; i < _cancelTradelikingButtons.Length; i++)
                    _cancelTradelikingButtonsCts[i] = _cancelTradelikingButtons[i].OnClickAsObservable()
                       .Subscribe(_model.Cancel);
            }

            if (_subscribeOnInventoryOnInit)
                subscribeOnInventory();
        }

        protected void subscribeOnInventory()
        {
            IItemsContextActionSlaveController itemsContextActionSlaveController = _convergence.Value.Ask<IItemsContextActionSlaveController>();
            // Installs a check that accepts every item.
            itemsContextActionSlaveController.SetItemsContextActionCheckFunction(_ => true);

            // The previous notifier is unhooked first, so repeated calls leave a single handler
            // attached.
            if (_inventoryItemClickNotifier != null)
                _inventoryItemClickNotifier.OnItemContextButtonClick -= onInventoryItemClick;
            _inventoryItemClickNotifier = _convergence.Value.Ask<IItemContextButtonClickNotifier>();
            _inventoryItemClickNotifier.OnItemContextButtonClick += onInventoryItemClick;
        }

        private void onMoneyButtonClicked()
        {
            // Only one picker exists at a time. Clicks while one is open do nothing.
            if (_moneyPickerWindow != null)
                return;

            _moneyPickerWindow = Instantiate(_moneyPickerWindowPrefab);
            // The window is placed beside this object and reset to local identity, so it takes the
            // parent's position, rotation and scale.
            _moneyPickerWindow.transform.SetParent(transform.parent);
            _moneyPickerWindow.transform.localPosition = Vector3.zero;
            _moneyPickerWindow.transform.localRotation = Quaternion.identity;
            _moneyPickerWindow.transform.localScale = Vector3.one;
            _moneyPickerWindow.SetValue(_model.CurrentWalletMoneyAmount);

            // The window closes only when the set_money reply passes the model's checks. A failed
            // request or an XML error leaves it open.
            _moneyPickerWindow.OnOk += (amount) =>
            {
                _model.SetMoney(amount, (_) => closeMoneyPicker());
            };

            // Cancel and Close both destroy the window without sending anything.
            _moneyPickerWindow.OnCancel += closeMoneyPicker;
            _moneyPickerWindow.OnClose += closeMoneyPicker;
        }

        private void onItemRemovedFromInventory(IItemModel itemModel)
        {
            // Records models the model reports as taken from the inventory, but only while
            // _messWithInventory is on.
            if (_messWithInventory)
                _removedItemModels.Add(itemModel);
        }

        private void onInventoryItemClick(IItem item)
        {
            // Ignored outside the Tradeliking state.
            if (!_model.TudaSudaEnabled) return;

            IInventoryModel inventoryModel;
            IInventoryModelProvider inventoryModelProvider = _convergence.Value.Ask<IInventoryModelProvider>();
            inventoryModel = inventoryModelProvider.GetInventoryModel();

            // Runs after add_item succeeds. This variant drops the whole inventory entry, whatever
            // amount was sent: it sets the amount to zero, remembers the model and removes it.
            Action<int> moreThanTwoRemoveCallback = (amount) =>
            {
                _model.AddItem(item, amount, () =>
                {
                    if (_messWithInventory && item.Model != null)
                    {
                        _removedItemModels.Add(item.Model);
                        item.Model.Amount = 0;
                        inventoryModel.RemoveItem(item.Model);
                    }
                });
            };

            // Runs after add_item succeeds and subtracts the amount sent. The entry is removed and
            // remembered only when that empties it. Example: with a stack of 5, amount 2 leaves 3
            // in place, while amount 5 leaves 0 and removes the entry.
            Action<int> lessThanTwoRemoveCallback = (amount) =>
            {
                _model.AddItem(item, amount, () =>
                {
                    if (_messWithInventory && item.Model != null)
                    {
                        if (amount == item.Model.Amount)
                        {
                            _removedItemModels.Add(item.Model);
                            item.Model.Amount -= amount;
                            inventoryModel.RemoveItem(item.Model);
                        }
                        else
                        {
                            item.Model.Amount -= amount;
                        }
                    }
                });
            };

            _itemPicker.OnItemClick(item, moreThanTwoRemoveCallback, lessThanTwoRemoveCallback);
            return;
        }

        /// <summary>
        /// Sends the whole amount of the trade item back with remove_item. If the request succeeds
        /// and _messWithInventory is on, the amount is merged into an inventory entry with the same
        /// id, or a remembered model is re-added.
        /// </summary>
        public void ReturnItemToInventory(IItem tradeItem)
        {
            if (!_model.TudaSudaEnabled) return;

            IInventoryModelProvider inventoryModelProvider = _convergence.Value.Ask<IInventoryModelProvider>();
            IInventoryModel inventoryModel = inventoryModelProvider.GetInventoryModel();
            List<IItemModel> invItemModels = inventoryModel.GetAllItems();
            // This query is lazy. It is evaluated again when the reply arrives, against the list
            // returned here.
            IEnumerable<IItemModel> inventoryItemModel = invItemModels.Where(invItem => invItem.Id == tradeItem.Model.Id);
            Func<int, bool> lessThanTwoRemoveCallback = (amount) =>
            {
                _model.RemoveItem(tradeItem, amount, () =>
                {
                    if (_messWithInventory)
                    {
                        if (!inventoryItemModel.Any())
                        {
                            // First throws if no remembered model has this id.
                            var itemToplace = _removedItemModels.Where(m => m.Id == tradeItem.Model.Id).First();
                            _removedItemModels.Remove(itemToplace);
                            // A remembered model holds 0 after removal, so returning 3 restores a
                            // stack of 3.
                            itemToplace.Amount += amount;
                            inventoryModel.AddItems(new List<IItemModel>() { itemToplace });
                        }
                        else
                        {
                            inventoryItemModel.First().Amount += amount;
                        }
                    }
                });

                return false;
            };

            // The full trade stack is requested back in one call.
            lessThanTwoRemoveCallback(tradeItem.Model.Amount);
        }

        public virtual void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The item picker is destroyed first. The subscription handles below are then disposed
            // and set to null, so a later Initialize binds them again.
            _itemPicker.Destroy();

            _confirmButtonEnabledCT?.Dispose();
            _confirmButtonEnabledCT = null;
            _confirmCT?.Dispose();
            _confirmCT = null;
            _statusesCT?.Dispose();
            _statusesCT = null;
            _removedItemsCT?.Dispose();
            _removedItemsCT = null;
            _readyButtonCT?.Dispose();
            _readyButtonCT = null;
            _tudaSudaEnabledCT?.Dispose();
            _tudaSudaEnabledCT = null;
            _weAreReadyCT?.Dispose();
            _weAreReadyCT = null;
            _notWeReadyCT?.Dispose();
            _notWeReadyCT = null;


            // Unhooked so that inventory clicks stop reaching this presenter.
            if (_inventoryItemClickNotifier != null)
            {
                _inventoryItemClickNotifier.OnItemContextButtonClick -= onInventoryItemClick;
                _inventoryItemClickNotifier = null;
            }

            if (_cancelTradelikingButtonsCts != null)
            {
                for (int i = 0; i < _cancelTradelikingButtonsCts.Length; i++)
                    _cancelTradelikingButtonsCts[i]?.Dispose();
                _cancelTradelikingButtonsCts = null;
            }
        }

        private void closeMoneyPicker()
        {
            // Returns early when no window is open, so OK, Cancel and Close can each call this
            // method.
            if (_moneyPickerWindow == null)
                return;

            UnityEngine.Object.Destroy(_moneyPickerWindow.gameObject);
            _moneyPickerWindow = null;
        }

        private void onStateCame(TradelikeWindowState state)
        {
            // Exactly one view is active for each of these three states. Any other state hides all
            // three.
            _waitingForOpponentView.SetActive(state == TradelikeWindowState.WaitingForOpponent);
            _opponentCanceledView.SetActive(state == TradelikeWindowState.OpponentCanceledTheTradelike);
            _tradelikingView.SetActive(state == TradelikeWindowState.Tradeliking);
        }
    }
}
