/*
 * Binds a trade model's streams and the trade window's buttons to views, and moves items between
 * the inventory and the trade. Initialize subscribes to statuses, readiness, removed-item reports
 * and button clicks, and it hooks the inventory's item click. Deinitialize releases subscriptions
 * and nulls their handles, so a later Initialize subscribes afresh. Clicking an inventory item
 * offers it through _itemPicker and, when the model accepts it, takes that amount out of the
 * inventory; ReturnItemToInventory does the reverse. _removedItemModels remembers models taken
 * out, whether here or as reported by the model, so a fully removed stack can be added back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Scripts.Extensions;

namespace VelroLix
{
    public class TradePresenter : MonoBehaviour, IService
    {
        [SerializeField]
        private GameObject _waitingForOpponentView;
        [SerializeField]
        private GameObject _opponentCanceledView;
        [SerializeField]
        private GameObject _tradingView;
        [SerializeField]
        private GameObject _confirmRow;
        [SerializeField]
        private Button[] _cancelTradeButtons;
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
        private ConvergenceConnectorValue _convergence;
        [SerializeField]
        private MoneyPickerWindow _moneyPickerWindowPrefab;
        [SerializeField]
        private TradeModel _model;
        [SerializeField]
        private ItemPickerUtility _itemPicker;
        
        /// <summary>
        /// The open money picker; while it is non-null, a second one cannot be opened.
        /// </summary>
        private MoneyPickerWindow _moneyPickerWindow;
        /// <summary>
        /// Models removed from the inventory, kept so ReturnItemToInventory can add the same model
        /// back when no stack with its id remains.
        /// </summary>
        private List<IItemModel> _removedItemModels = new List<IItemModel>();
        /// <summary>
        /// Kept so the click handler is unhooked from the same notifier it was added to.
        /// </summary>
        private IItemContextButtonClickNotifier _inventoryItemClickNotifier;
        private IDisposable _confirmCT;
        private IDisposable _statusesCT;
        private IDisposable _removedItemsCT;
        private IDisposable _readyButtonCT;
        private IDisposable _moneyButtonCT;
        private IDisposable _tudaSudaEnabledCT;
        private IDisposable _weAreReadyCT;
        private IDisposable _notWeReadyCT;
        private IDisposable[] _cancelTradeButtonsCts;


        /// <summary>
        /// Every subscription is guarded by a null check, so calling this again does not add
        /// duplicate button or stream handlers; the item click handler is removed before it is
        /// added again.
        /// </summary>
        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            if(_statusesCT == null)
                _statusesCT = _model.TradeStatuses.Subscribe(onStatusCame);
            if(_removedItemsCT == null)
                _removedItemsCT = _model.ItemsRemovedFromInventory.Subscribe(onItemRemovedFromInventory);
            if (_weAreReadyCT == null)
                _weAreReadyCT = _model.WeAreReady.Subscribe(readiness =>
                {
                    // Our label and its color follow our readiness flag from the model.
                    _weAreReadyText.text = readiness
                        ? _convergence.GetLocalizedString("Trade.I_ready")
                        : _convergence.GetLocalizedString("Trade.I_not_ready");
                    _weAreReadyText.color = readiness ? _readyColor : _notReadyColor;
                    // The button label is the opposite of our state: when we are ready it shows
                    // the not-ready text, which is the action a click takes.
                    _readyButtonText.text = !readiness
                        ? _convergence.GetLocalizedString("Trade.I_ready")
                        : _convergence.GetLocalizedString("Trade.I_not_ready");
                });
            if(_notWeReadyCT == null)
                _notWeReadyCT = _model.TheyAreReady.Subscribe(readiness =>
                {
                    _notWeAreReadyText.text = readiness
                        ? _convergence.GetLocalizedString("Trade.I_ready")
                        : _convergence.GetLocalizedString("Trade.I_not_ready");
                    _notWeAreReadyText.color = readiness ? _readyColor : _notReadyColor;
                });
            if(_readyButtonCT == null)
                _readyButtonCT = _readyButton.OnClickAsObservable().Subscribe(_ =>
                {
                    // Readiness is toggled from the model's current IsReady, not from the label.
                    if (_model.IsReady)
                        _model.NotReady();
                    else
                        _model.Ready();
                });
            if(_moneyButtonCT == null)
                _moneyButtonCT = _moneyButton.OnClickAsObservable()
                    .Subscribe(_ => onMoneyButtonClicked());
            if(_confirmCT == null)
                _confirmCT = _confirmButton.OnClickAsObservable().Subscribe(_ => onConfirmButtonClick());
            if (_cancelTradeButtonsCts == null)
            {
                // One subscription per cancel button, each calling CancelTrade; the array is built
                // only once until Deinitialize clears it.
                _cancelTradeButtonsCts = new IDisposable[_cancelTradeButtons.Length];
                for (int i = 0; i < _cancelTradeButtons.Length; i++)
                    _cancelTradeButtonsCts[i] = _cancelTradeButtons[i].OnClickAsObservable().Subscribe(_ => _model.CancelTrade());
            }

            var converted = _convergence.Value.Ask<IItemsContextActionSlaveController>();
            // Accepts every item, so the context action is offered for any inventory item.
            converted.SetItemsContextActionCheckFunction(_ => true);
            // Unhooks from the previous notifier before asking for it again, so repeated
            // Initialize calls leave a single handler.
            if (_inventoryItemClickNotifier != null)
                _inventoryItemClickNotifier.OnItemContextButtonClick -= onInventoryItemClick;
            _inventoryItemClickNotifier = _convergence.Value.Ask<IItemContextButtonClickNotifier>();
            _inventoryItemClickNotifier.OnItemContextButtonClick += onInventoryItemClick;
        }

        private void onConfirmButtonClick()
        {
            _model.Confirm();
        }

        private void onMoneyButtonClicked()
        {
            // A click does nothing while a picker window is already open.
            if (_moneyPickerWindow != null)
                return;
            _moneyPickerWindow = Instantiate(_moneyPickerWindowPrefab);
            // The window is parented under this presenter with a reset local transform and is
            // prefilled with the model's current money amount.
            _moneyPickerWindow.transform.SetParent(transform);
            _moneyPickerWindow.transform.localPosition = Vector3.zero;
            _moneyPickerWindow.transform.localRotation = Quaternion.identity;
            _moneyPickerWindow.transform.localScale = Vector3.one;
            _moneyPickerWindow.SetValue(_model.CurrentMoneyAmount);
            _moneyPickerWindow.OnOk += onAmountConfirmed;
            _moneyPickerWindow.OnCancel += closeMoneyPickerWindow;
            _moneyPickerWindow.OnClose += closeMoneyPickerWindow;
        }

        private void closeMoneyPickerWindow()
        {
            if (_moneyPickerWindow == null)
                return;
            Destroy(_moneyPickerWindow.gameObject);
            _moneyPickerWindow = null;
        }

        private void onAmountConfirmed(int amount)
        {
            // The window stays open when the model rejects the amount, so another amount can be
            // picked.
            if(_model.SetMoney(amount))
                closeMoneyPickerWindow();
        }

        /// <summary>
        /// Models the model reports as removed are remembered alongside the ones removed here, so
        /// they too can be added back.
        /// </summary>
        private void onItemRemovedFromInventory(IItemModel itemModel) => _removedItemModels.Add(itemModel);

        private void onInventoryItemClick(IItem item)
        {
            // Clicks are ignored while the model does not allow moving items.
            if(!_model.TudaSudaEnabled)
                return;
            
            var inventoryModelProvider = _convergence.Value.Ask<IInventoryModelProvider>();
            var inventoryModel = inventoryModelProvider.GetInventoryModel();
            
            // When the model accepts, the whole stack leaves the inventory whatever amount was
            // offered: its amount becomes 0 and it is remembered for a later return.
            Action<int> eagerCallback = amount =>
            {
                if (_model.AddItem(item, amount))
                {
                    _removedItemModels.Add(item.Model);
                    item.Model.Amount = 0;
                    inventoryModel.RemoveItem(item.Model);
                }
            };

            // Takes only the offered amount: a stack of 5 offering 2 stays with 3, while offering
            // all 5 drops it to 0, remembers it and removes it.
            Action<int> lessThanTwoCallback = amount =>
            {
                if (_model.AddItem(item, amount))
                {
                    if (amount == item.Model.Amount)
                    {
                        _removedItemModels.Add(item.Model);
                        item.Model.Amount -= amount;
                        inventoryModel.RemoveItem(item.Model);
                    }
                    else
                        item.Model.Amount -= amount;
                }
            };
            
            // The picker decides which callback runs and with what amount; neither one changes
            // anything unless AddItem returns true.
            _itemPicker.OnItemClick(item, eagerCallback, lessThanTwoCallback);
        }
        
        public void ReturnItemToInventory(IItem tradeItem)
        {
            if(!_model.TudaSudaEnabled)
                return;
            var inventoryModelProvider = _convergence.Value.Ask<IInventoryModelProvider>();
            var inventoryModel = inventoryModelProvider.GetInventoryModel();
            var items = inventoryModel.GetAllItems();
            // A deferred query over the list fetched here, evaluated only when the removal
            // completion runs.
            IEnumerable<IItemModel> inventoryItemModel = items.Where(invItem => invItem.Id == tradeItem.Model.Id);

            Func<int, bool> lessThanTwoRemoveCallback = amount =>
            {
                _model.RemoveItem(tradeItem, amount, () =>
                {
                    Debug.Log("Removong item "+tradeItem.Model.Title);
                    // With no stack of that id left, the remembered model is taken out of
                    // _removedItemModels, raised and re-added, so a model left at 0 with 3
                    // returned comes back as 3. Otherwise the amount joins the existing stack, so
                    // 2 plus 3 gives 5.
                    if (!inventoryItemModel.Any())
                    {
                        // This branch relies on _removedItemModels holding a model with the trade
                        // item's id.
                        var itemModel = _removedItemModels.Where(m => m.Id == tradeItem.Model.Id).First();
                        _removedItemModels.Remove(itemModel);
                        itemModel.Amount += amount;
                        inventoryModel.AddItems(new List<IItemModel>{itemModel});
                        return;
                    }
                    inventoryItemModel.First().Amount += amount;
                });
                return false;
            };

            // The trade item's whole amount is returned at once.
            lessThanTwoRemoveCallback(tradeItem.Model.Amount);
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The picker is destroyed first; each handle disposed below is also set to null, so
            // Initialize's null checks subscribe again.
            _itemPicker.Destroy();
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
            // The click handler is unhooked from the notifier it was added to before that
            // reference is dropped.
            if (_inventoryItemClickNotifier != null)
            {
                _inventoryItemClickNotifier.OnItemContextButtonClick -= onInventoryItemClick;
                _inventoryItemClickNotifier = null;
            }
            if (_cancelTradeButtonsCts != null)
            {
                for (int i = 0; i < _cancelTradeButtonsCts.Length; i++)
                    _cancelTradeButtonsCts[i]?.Dispose();
                _cancelTradeButtonsCts = null;
            }
        }

        private void onStatusCame(TradeStatus status)
        {
            // Each view is active only for its own state; any other state hides all three.
            _waitingForOpponentView.SetActive(status.Status == TradelikeWindowState.WaitingForOpponent);
            _opponentCanceledView.SetActive(status.Status == TradelikeWindowState.OpponentCanceledTheTradelike);
            _tradingView.SetActive(status.Status == TradelikeWindowState.Tradeliking);

            // Shown on the same exact pair as the model's confirmation flag: our IsReadyForDeal1
            // with their IsReadyForDeal2.
            _confirmRow.SetActive(status.We.Status == TradelikeUserStatus.IsReadyForDeal1 && status.NotWe.Status == TradelikeUserStatus.IsReadyForDeal2);
        }
    }
}
