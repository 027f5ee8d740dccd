/*
 * Builds a new auction lot from an inventory item and submits it to the server. Start resolves
 * services from the convergence and wires the buttons, the inventory click notifier, the duration
 * dropdown and the lot stepper; SetAuctionModel may arrive before or after Start, and the started
 * flag decides which of the two runs ProcessAuctionModel. A click on an inventory item passes
 * through an optional count window into OnStackSizeChoosen, which resets the form, shows a pooled
 * copy of the item, then recomputes stepper bounds and tax from the item's cost and amount. Commit
 * turns the form into a query string, blocks the UI and fetches the URL as XML; the callback
 * unblocks and reads the root element's error attribute, where "0" means success.
 */
using ZenbeRix.Common.Scripts.ItemCountWindow;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.EnumsAndConstants.Inventory;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.Inventory;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.Extensions;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Modules.UI.Auction.Instance;

namespace Prividex.Code.Modules.UI.Auction.Instance.NewLotContent
{
    internal class AuctionNewLotContent : MonoBehaviour
    {
        #region Serialized Fields
        [SerializeField]
        private AbstractConvergence convergence;

        [SerializeField]
        private AuctionNewLotContentBindings bindings;
        #endregion
        #region Private Fields
        private IItem currentItem;
        private AuctionInstanceModel auctionModel;

        private IItemsFactory itemsFactory;
        private IRawLocalizationDataProvider localizations;

        private IItemContextButtonClickNotifier currentItemContextButtonClickNotifier;

        /// <summary>
        /// Captured in Start so UpdateItemTitleText can restore the placeholder title and color
        /// whenever no item is selected.
        /// </summary>
        private string originalTitleText;
        private Color originalTitleColor;

        private IMessageDisplay messageDisplay;
        /// <summary>
        /// Sent to the server as expected_tax; currentTaxForAllLots is only displayed and equals
        /// this value times the lot count.
        /// </summary>
        private int currentTaxPerOneLot;
        private int currentTaxForAllLots;
        private bool started;
        /// <summary>
        /// Maps a dropdown option index to its lifetime entry; rebuilt by ProcessAuctionModel in
        /// ascending order of Seconds.
        /// </summary>
        private Dictionary<int, AuctionInstanceModel.LotLifetimeData> durationDropdownValueToLifetimeData;

        /// <summary>
        /// Units per lot: 0 with no item, otherwise the item's Amount, or 1 when Amount is zero or
        /// less.
        /// </summary>
        private int currentItemAmount = 0;

        private IRawLocalizationDataProvider localization;
        private ILocalizationService localizationService;
        #endregion

        #region MonoBehaviour Messages
        /// <summary>
        /// With no item selected, Clear, ClampSteppers and UpdateTax never read auctionModel or the
        /// duration map, so they can run here before any model is set.
        /// </summary>
        private void Start()
        {
            localization = convergence.Ask<IRawLocalizationDataProvider>();
            localizationService = convergence.Ask<ILocalizationService>();

            durationDropdownValueToLifetimeData = new Dictionary<int, AuctionInstanceModel.LotLifetimeData>();
            originalTitleText = bindings.ItemTitleField.text;
            originalTitleColor = bindings.ItemTitleField.color;

            itemsFactory = convergence.Ask<IItemsFactory>();
            localizations = convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = convergence.Ask<IMessageDisplay>();

            bindings.ClearButton.onClick.AddListener(Clear);
            bindings.CommitButton.onClick.AddListener(Commit);

            bindings.InventoryItemContextButtonClickNotifier.OnItemContextButtonClick += HandleInventoryItemContextButtonClick;

            bindings.DurationDropdown.onValueChanged.AddListener(_ => UpdateTax());

            // The lot count feeds currentTaxForAllLots, so each change recomputes the tax.
            bindings.NumberOfLotsStepper.OnValueChange += delegate
            {
                UpdateCurrentItemAmountValue();
                ClampSteppers();
                UpdateTax();
            };

            Clear();
            ClampSteppers();

            started = true;
            // A model set before Start was only stored; it is processed here instead.
            if(auctionModel != null)
            {
                ProcessAuctionModel();
                bindings.InventoryController.Reload();
            }
        }

        /// <summary>
        /// Updates only the min and max of the starting-bid and bid-step steppers, without raising
        /// change events, and passes each stepper's own current value back in. Both the coin and
        /// crystal steppers receive the same bounds; ProcessAuctionModel shows only one of the two
        /// sets.
        /// </summary>
        private void ClampSteppers()
        {
            decimal minimumPrice = default;

            if(currentItem != null)
            {
                // Minimum start price = MinimumPriceBase + MinimumPricePercent ×
                // DurabilityCostFactor × cost × amount, where cost is premiums in crystal mode and
                // coins otherwise. Example: base 10, percent 0.1, factor 1, cost 50, amount 3
                // gives 10 + 5 × 3 = 25.
                var multiplierBase = currentItem.Model.DurabilityCostFactor * (auctionModel.IsCrystal? currentItem.Model.CostPremiums : currentItem.Model.CostCoins);
                minimumPrice = auctionModel.MinimumPriceBase + (auctionModel.MinimumPricePercent * multiplierBase) * currentItemAmount;
                if(auctionModel.IsCrystal == false)
                {
                    // Coin prices are whole numbers, so the minimum is rounded up before the long
                    // cast; otherwise the cast would truncate it below the computed minimum.
                    minimumPrice = Math.Ceiling(minimumPrice);
                }
            }

            bindings.StartingBidCoinsMultiStepper.SetValuesWithoutNotify((long)minimumPrice, long.MaxValue, bindings.StartingBidCoinsMultiStepper.GetCurrentValue());
            bindings.StartingBidCrystalsStepper.SetValuesWithoutNotify(minimumPrice, int.MaxValue, bindings.StartingBidCrystalsStepper.CurrentValue, 0.01m);
            
            int bidStepMinimum = 0;
            int bidStepMaximum = int.MaxValue;

            if(currentItem != null)
            {
                var itemCost = auctionModel.IsCrystal ? currentItem.Model.CostPremiums : currentItem.Model.CostCoins;
                
                // Bid-step bounds use the same shape with their own base and percent, rounded up
                // to int in both modes. Example: base 1, percent 0.05, cost 50, factor 1, amount 2
                // gives 1 + 2.5 × 2 = 6.
                bidStepMinimum = (int)Math.Ceiling(auctionModel.BidStepMinimumBase + (auctionModel.BidStepMinimumPercent * itemCost * currentItem.Model.DurabilityCostFactor) * currentItemAmount);
                bidStepMaximum = (int)Math.Ceiling(auctionModel.BidStepMaximumBase + (auctionModel.BidStepMaximumPercent * itemCost * currentItem.Model.DurabilityCostFactor) * currentItemAmount);
            }

            bindings.BidStepCoinsMultiStepper.SetValuesWithoutNotify(bidStepMinimum, bidStepMaximum, bindings.BidStepCoinsMultiStepper.GetCurrentValue());
            bindings.BidStepCrystalsStepper.SetValuesWithoutNotify(bidStepMinimum, bidStepMaximum, bindings.BidStepCrystalsStepper.CurrentValue, 0.01m);
        }
        #endregion
        #region Internal Methods
        /// <summary>
        /// Before Start this only stores the model. After Start it also reloads the inventory,
        /// because the request variant may have changed, and re-clamps the steppers.
        /// </summary>
        internal void SetAuctionModel(AuctionInstanceModel model)
        {
            auctionModel = model;
            if(started)
            {
                ProcessAuctionModel();
                bindings.InventoryController.Reload();
                ClampSteppers();
            }
        }

        /// <summary>
        /// Shows the coin or crystal widgets, selects the matching inventory variant and rebuilds
        /// the duration options. Each label lists only the nonzero days, hours and minutes, with
        /// localized declensions, and leftover seconds are dropped. Example: 90000 seconds gives 1
        /// day and 1 hour. A lifetime under one minute gets an empty label.
        /// </summary>
        private void ProcessAuctionModel()
        {
            bindings.ActiveIfCoinMode.ForEach(element => element.SetActive(!auctionModel.IsCrystal));
            bindings.ActiveIfPremiumMode.ForEach(element => element.SetActive(auctionModel.IsCrystal));

            bindings.DurationDropdown.ClearOptions();
            bindings.InventoryController.RequestVariant = auctionModel.IsCrystal ? InventoryRequestVariants.PremiumInventory : InventoryRequestVariants.WellItemsInventory;

            var index = 0;
            durationDropdownValueToLifetimeData.Clear();

            var lifetimeData = auctionModel.Lifetimes.ToList();
            lifetimeData.Sort((a, b) => a.Seconds < b.Seconds ? -1 : a.Seconds > b.Seconds ? 1 : 0);
            foreach(var lot in lifetimeData)
            {
                var pastTime = TimeSpan.FromSeconds(lot.Seconds);

                var textualPresentation = "";
                if(pastTime.Days > 0)
                    textualPresentation += pastTime.Days.ToString() + " " + localizationService.LocalizeNumeralsDeclension(pastTime.Days, "timeEndings.DaysDeclension") + " ";
                if(pastTime.Hours > 0)
                    textualPresentation += pastTime.Hours.ToString() + " " + localizationService.LocalizeNumeralsDeclension(pastTime.Hours, "timeEndings.HoursDeclension") + " ";
                if(pastTime.Minutes > 0)
                    textualPresentation += pastTime.Minutes.ToString() + " " + localizationService.LocalizeNumeralsDeclension(pastTime.Minutes, "timeEndings.MinutesDeclension") + " ";

                bindings.DurationDropdown.options.Add(new TMP_Dropdown.OptionData(textualPresentation));

                durationDropdownValueToLifetimeData.Add(index, lot);
                index++;
            }

            // Preselects the last option, which is the longest lifetime after the sort.
            bindings.DurationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Does nothing without a selected item. In clan-money mode it shows a message and stops
        /// before the UI is blocked.
        /// </summary>
        private void Commit()
        {
            if (currentItem == null)
                return;

            if (auctionModel.UseClanMoney)
            {
                convergence.Ask<IMessageDisplay>().ShowMessage(localization.GetLocalizedString("Auction.NoAddLotByClan"));
                return;
            }

            BlockUI();

            var addNewLotUrl = convergence.Ask<AuctionInstancePathsProvider>().AddNewLotUrl;
            // Crystal values are decimals formatted with the invariant culture, so the decimal
            // separator is always '.', whatever the player's locale.
            addNewLotUrl += "?initial_price=" + (auctionModel.IsCrystal
                                ? bindings.StartingBidCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture)
                                : bindings.StartingBidCoinsMultiStepper.GetCurrentValue().ToString());
            addNewLotUrl += "&item_id=" + currentItem.Model.Id.ToString();
            addNewLotUrl += $"&item_cnt={currentItemAmount}";
            addNewLotUrl += $"&lot_cnt={bindings.NumberOfLotsStepper.GetCurrentValue()}";
            addNewLotUrl += $"&lot_lifetime={durationDropdownValueToLifetimeData[bindings.DurationDropdown.value].Seconds}";
            addNewLotUrl += "&min_bid_step=" + (auctionModel.IsCrystal
                                ? bindings.BidStepCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture)
                                : bindings.BidStepCoinsMultiStepper.GetCurrentValue().ToString());
            addNewLotUrl += $"&expected_tax={currentTaxPerOneLot}";
            addNewLotUrl += "&buyout_price=" + (auctionModel.IsCrystal
                                ? bindings.BuyoutCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture)
                                : bindings.BuyoutCoinsMultiStepper.GetCurrentValue().ToString());
            
            // On success, clears the form, confirms, and refreshes the player model and every
            // inventory. A non-"0" error is shown as raw text. With no document or attribute, the
            // form is still cleared and refreshed, and a silent bug report is sent. Transport
            // failure shows a connection error. Every path unblocks the UI.
            convergence.Ask<IXmlLoader>().FetchAsync(addNewLotUrl, xDocument =>
            {
                UnblockUI();
                var error = xDocument?.Element("root")?.Attribute("error")?.Value;
                if (error == "0")
                {
                    Clear();
                    messageDisplay.ShowMessage(localizations.GetLocalizedString("Auction.NewLotView_onModelNewLotComplete"));
                    
                    if (auctionModel.UseClanMoney)
                    {
                        if (auctionModel.IsCrystal)
                            auctionModel.ClanCrystals -= currentTaxPerOneLot;
                        else
                            auctionModel.ClanCoins -= currentTaxPerOneLot;
                    }
                    
                    convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
                }
                else if (error != null)
                {
                    messageDisplay.ShowMessage(error);
                }
                else
                {
                    Clear();
                    convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
                    convergence.Ask<IBugReporter>().SendSilentBugReport("Error is null.", "Error is null. Not fatal.", true);
                }
            },
            error =>
            {
                messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
                UnblockUI();
            }, false);
        }
        /// <summary>
        /// In crystal mode, items without a premium cost are ignored. Stacks of more than one open
        /// the count window, whose adjusted model continues into OnStackSizeChoosen. Single items
        /// go there as an unmodified clone.
        /// </summary>
        private void HandleInventoryItemContextButtonClick(IItem clickedItem)
        {
            if (auctionModel.IsCrystal && clickedItem.Model.CostPremiums <= 0)
                return;

            if(clickedItem.Model.Amount > 1)
            {
                var itemCountWindow = convergence.Ask<IItemCountWindow>();
                
                var titleOfTheQuestion = localizations.GetLocalizedString("formManager.seletc_items_count");
                var okButtonlabel = localizations.GetLocalizedString("buttons.follow");
                var cancelButtonLabel = localizations.GetLocalizedString("buttons.close");
                
                itemCountWindow.Show(titleOfTheQuestion, okButtonlabel, cancelButtonLabel, (_, modifiedModel) =>
                    OnStackSizeChoosen(modifiedModel));
                itemCountWindow.SetItem(clickedItem.Model);
            }
            else
            {
                OnStackSizeChoosen(clickedItem.Model.CloneUnmodified());
            }
        }

        private void BlockUI()
        {
            convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
        }

        private void UnblockUI()
        {
            convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
        }

        /// <summary>
        /// Places a pooled display item under ItemContainer, tags it as a lot option and subscribes
        /// to its context button, so clicking the chosen item clears the form.
        /// </summary>
        private void SetCurrentItem(IItemModel itemModel)
        {
            currentItem = itemsFactory.ProduceRegularItemFromPool(itemModel, bindings.ItemContainer.transform);
            currentItem.Model.AddTag(ItemTags.LotOption);
            UpdateCurrentItemAmountValue();
            
            currentItemContextButtonClickNotifier = currentItem.GameObject.GetComponent<IItemContextButtonClickNotifier>();
            currentItemContextButtonClickNotifier.OnItemContextButtonClick += HandleCurrentItemContextButtonClick;

            UpdateItemTitleText();

            bindings.CommitButton.interactable = true;
        }

        private void UpdateCurrentItemAmountValue()
        {
            currentItemAmount = currentItem == null? 0 : currentItem.Model.Amount > 0? currentItem.Model.Amount : 1;
        }

        private void HandleCurrentItemContextButtonClick(IItem item)
        {
            Clear();
        }

        /// <summary>
        /// Unsubscribes before returning the item to the pool, so a reused pooled object no longer
        /// triggers Clear here.
        /// </summary>
        private void RemoveCurrentItem()
        {
            if(currentItemContextButtonClickNotifier != null)
            {
                currentItemContextButtonClickNotifier.OnItemContextButtonClick -= HandleCurrentItemContextButtonClick;
                currentItemContextButtonClickNotifier = null;
            }
            if(currentItem != null)
            {
                itemsFactory.ReturnItemToPool(currentItem);
                currentItem = null;
            }

            bindings.CommitButton.interactable = false;

            UpdateCurrentItemAmountValue();
            UpdateItemTitleText();
        }

        /// <summary>
        /// Clear runs first so the previous item returns to the pool and the prices reset. Clamping
        /// then uses the new item's amount, and the tax is computed last.
        /// </summary>
        private void OnStackSizeChoosen(IItemModel itemModel)
        {
            Clear();
            SetCurrentItem(itemModel);
            ClampSteppers();
            UpdateTax();
        }

        /// <summary>
        /// Resets the lot count to 1 within 1 to 99, selects the longest duration and zeroes every
        /// price. ClampSteppers then lifts the minimums again; with no item they stay at 0.
        /// </summary>
        private void Clear()
        {
            RemoveCurrentItem();

            bindings.NumberOfLotsStepper.SetValuesWithoutNotify(1, 99, 1, 1);
            bindings.DurationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;
            bindings.StartingBidCoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, 0);
            bindings.BuyoutCoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, 0);
            bindings.BidStepCoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, 0);
            bindings.StartingBidCrystalsStepper.SetValuesWithoutNotify(0, int.MaxValue, 0, 0.01m);
            bindings.BuyoutCrystalsStepper.SetValuesWithoutNotify(0, int.MaxValue, 0, 0.01m);
            bindings.BidStepCrystalsStepper.SetValuesWithoutNotify(0, int.MaxValue, 0, 0.01m);

            ClampSteppers();
            UpdateTax();
        }

        private void UpdateItemTitleText()
        {
            bindings.ItemTitleField.text = currentItem?.Model.Title ?? originalTitleText;
            bindings.ItemTitleField.color = currentItem?.Model.Color ?? originalTitleColor;
        }

        /// <summary>
        /// itemCost = DurabilityCostFactor × cost, truncated to a whole number, with crystal costs
        /// floored first. Tax = TaxBase + TaxPercent × itemCost × amount, minus TaxDiscountPercent,
        /// rounded up. Example: base 5, percent 0.02, itemCost 200, amount 2 gives 13; a 0.1
        /// discount gives 11.7, rounded to 12 per lot, or 36 for 3 lots.
        /// </summary>
        private void UpdateTax()
        {
            currentTaxPerOneLot = 0;
            if (currentItem != null)
            {
                var lifetimeData = durationDropdownValueToLifetimeData[bindings.DurationDropdown.value];
                decimal itemCost = (long)(currentItem.Model.DurabilityCostFactor * (auctionModel.IsCrystal ? Math.Floor(currentItem.Model.CostPremiums) : currentItem.Model.CostCoins));
                decimal taxWithoutDiscount = lifetimeData.TaxBase + lifetimeData.TaxPercent * itemCost * currentItemAmount;
                int taxWithDiscount = (int)Math.Ceiling(taxWithoutDiscount * (1m - auctionModel.TaxDiscountPercent));
                currentTaxPerOneLot = taxWithDiscount;
                currentTaxForAllLots = taxWithDiscount * bindings.NumberOfLotsStepper.GetCurrentValue();
            }
            else
            {
                currentTaxPerOneLot = 0;
                currentTaxForAllLots = 0;
            }
            
            // Both displays receive the total; the coin view takes it in the first slot and the
            // crystal view in the second.
            bindings.TaxCoinsMoneyDisplay.UpdateFromValues(currentTaxForAllLots, 0, 0, 0);
            bindings.TaxCrystalsMoneyDisplay.UpdateFromValues(0, (decimal)currentTaxForAllLots, 0, 0);
        }
        #endregion
    }
}
