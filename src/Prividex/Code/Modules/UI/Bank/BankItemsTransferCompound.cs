/*
 * Moves whole item stacks between the inventory and the bank, chest or safe, through one server
 * request per move. Deposits start from the inventory's context buttons, wired in Start.
 * Withdrawals start from the context buttons of chest and safe items, which are wired one by one
 * as those contents add items. Both paths end in Send, which holds the global preloader for the
 * request and turns error "0" into the item's new id. That id is passed to every matching
 * responder found through convergence; any other error is shown as a message.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.EnumsAndConstants.Bank;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Bank
{
    /// <summary>
    /// Moves items between the inventory and the bank through the bank's action link: an inventory item's context
    /// button puts the whole stack into the open tab (the selected chest, or the safe), a chest or safe item's takes it
    /// out. On success the deposit or withdraw responders (the inventory and the tab) hear the item's new id.
    /// </summary>
    public class BankItemsTransferCompound : MonoBehaviour
    {
        /// <summary>
        /// The source of every service used here: tab and chest models, preloader, loader, host url
        /// and responders.
        /// </summary>
        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField] private AbstractInventory inventory;

        /// <summary>
        /// Its added items are wired for withdrawal from a chest.
        /// </summary>
        [SerializeField] private BankChestContentCompound chest;

        /// <summary>
        /// Its added items are wired for withdrawal from the safe.
        /// </summary>
        [SerializeField] private BankSafeContentCompound safe;

        private void Awake()
        {
            // The whole current item list is searched for the newly added model, and the flag
            // tells Withdraw which kind of store the item came from.
            chest.OnItemAdded += model => ListenTo(chest.GetAllItems(), model, false);
            safe.OnItemAdded += model => ListenTo(safe.GetAllItems(), model, true);
        }

        private void Start()
        {
            // Every inventory item's context button deposits into whatever bank tab is open when
            // it is clicked.
            inventory.GetComponent<IItemContextButtonClickNotifier>().OnItemContextButtonClick += Deposit;
            // Every inventory item is allowed the context action.
            inventory.GetComponent<IItemsContextActionSlaveController>().SetItemsContextActionCheckFunction(_ => true);
        }

        /// <summary>A pooled item forgets its listeners when it goes back to the pool, so each new one is listened to.</summary>
        private void ListenTo(List<IItem> items, IItemModel model, bool fromSafe)
        {
            // Matches by model reference, so the view found is the one showing this exact model
            // instance.
            IItem item = items.Find(candidate => candidate.Model == model);
            item.ContextButtonClickNotifier.OnItemContextButtonClick += clicked => Withdraw(clicked.Model, fromSafe);
        }

        private void Deposit(IItem item)
        {
            IItemModel model = item.Model;
            // A stack is always moved whole, and a model reporting 0 or less is sent as 1. For
            // example, Amount 5 sends 5 and Amount 0 sends 1.
            int amount = Math.Max(model.Amount, 1);
            // Only the Chest and Safe tabs deposit; for any other open tab the click does nothing.
            switch (convergence.Ask<IBankWindowModelProvider>().GetModel().GetCurrentlyOpenBankTabName())
            {
                case BankTabNames.Chest:
                    // For a chest, safe_id is the id of the chest selected at click time.
                    Send("put", model, convergence.Ask<IBankChestContentModelProvider>().GetModel().SelectedChestId.ToString(), amount,
                        newItemId => convergence.AskAll<IItemDepositToBankChestResponder>()
                            .ForEach(responder => responder.HandleItemDepositedToBankChest(model, newItemId, amount)));
                    break;
                case BankTabNames.Safe:
                    // The safe is addressed by the fixed id "real", for deposits and withdrawals
                    // alike.
                    Send("put", model, "real", amount, newItemId => convergence.AskAll<IItemDepositToBankSafeResponder>()
                        .ForEach(responder => responder.HandleItemDepositedToBankSafe(model, newItemId, amount)));
                    break;
            }
        }

        private void Withdraw(IItemModel model, bool fromSafe)
        {
            int amount = Math.Max(model.Amount, 1);
            if (fromSafe)
            {
                Send("get", model, "real", amount, newItemId => convergence.AskAll<IItemWithdrawFromBankSafeResponder>()
                    .ForEach(responder => responder.HandleItemWithdrawnFromBankSafe(model, newItemId, amount)));
            }
            else
            {
                // The chest is the one the chest model records for this item, which need not be
                // the chest currently selected.
                string chestId = convergence.Ask<IBankChestContentModelProvider>().GetModel().GetChestIdOfItem(model).ToString();
                Send("get", model, chestId, amount, newItemId => convergence.AskAll<IItemWithdrawFromBankChestResponder>()
                    .ForEach(responder => responder.HandleItemWithdrawnFromBankChest(model, newItemId, amount)));
            }
        }

        /// <summary>Posts the move; the answer's error "0" carries the item's id where it now lies, any other is shown.</summary>
        private void Send(string mode, IItemModel model, string safeId, int amount, Action<long> success)
        {
            var blocker = convergence.Ask<IGlobalPreloader>();
            // Both answer callbacks below call LoadEnd, so each LoadBegin here is matched whether
            // the request succeeds or fails.
            blocker.LoadBegin();
            var parameters = new Dictionary<string, string>
            {
                { "mode", mode },
                { "item_id", model.Id.ToString() },
                { "amount", amount.ToString() },
                { "safe_id", safeId }
            };
            // The request goes to the main host url joined with the bank's action link from its
            // initial data.
            convergence.Ask<IXmlLoader>().FetchAsync(
                convergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + convergence.Ask<IBankInitialDataProvider>().InitialData.ActionLink,
                parameters,
                xDocument =>
                {
                    blocker.LoadEnd();
                    string error = xDocument?.Root?.Attribute("error")?.Value;
                    if (error == "0")
                    {
                        // The new id arrives as the new_item_id attribute, parsed as a long and
                        // handed to the move's success callback with the captured model and
                        // amount.
                        success(long.Parse(xDocument.Root.Attribute("new_item_id").Value));
                    }
                    else
                    {
                        convergence.Ask<IMessageDisplay>().ShowMessage(error);
                    }
                },
                error =>
                {
                    blocker.LoadEnd();
                    // A failed transfer shows only the generic connection message; the error value
                    // is not used.
                    convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                });
        }
    }
}
