/*
 * Runs the auction panel where a player lists an inventory item as new lots. An item picked from
 * the inventory becomes the current pooled item. The starting-bid and bid-step steppers then get
 * minimums derived from the item's cost and the auction model's rates, and the tax display is
 * recomputed whenever the item, lot count or duration changes. The auction model may arrive before
 * or after Start, and the started flag makes either order end in ProcessAuctionModel plus an
 * inventory reload. Commit sends the chosen values as a query string to the add-lot url. Clear is
 * the shared reset path that returns the pooled item and zeroes every stepper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using ZenbeRix.ItemCount.Scripts;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Common.EnumsAndConstants.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.NewLotContent
{
    /// <summary>
    /// Gets its auction model through the SetAuctionModel override. Coin or crystal mode is read
    /// from auctionModel.IsCrystal at each use rather than cached.
    /// </summary>
    internal class AuctionNewLotContent : AuctionModelAbstractReceiver
    {
        [SerializeField] private AuctionNewLotContentBindings bindings;
        /// <summary>
        /// Maps a dropdown option index to its lifetime entry. ProcessAuctionModel fills it in
        /// ascending-seconds order, so index 0 is the shortest duration. UpdateTax and Commit look
        /// it up with DurationDropdown.value while an item is set.
        /// </summary>
        private readonly Dictionary<int, AuctionLifetimeData> durationDropdownValueToLifetimeData = new Dictionary<int, AuctionLifetimeData>();
        private IItem currentItem;
        private AuctionInstanceModel auctionModel;
        private IItemsFactory itemsFactory;
        private IUiManager uiManager;
        private IItemContextButtonClickNotifier currentItemContextButtonClickNotifier;
        /// <summary>
        /// Title text and color are captured in Start before the first Clear, so
        /// UpdateItemTitleText can restore them when no item is placed.
        /// </summary>
        private string originalTitleText;
        private Color originalTitleColor;
        /// <summary>
        /// Zero while no item is set, otherwise the item's amount with anything below 1 counted as
        /// 1.
        /// </summary>
        private int currentItemAmount;
        private IMessageDisplay messageDisplay;
        /// <summary>
        /// The per-lot figure is sent as expected_tax, and the all-lots figure (per-lot times lot
        /// count) is what the displays show.
        /// </summary>
        private int currentTaxPerOneLot;
        private int currentTaxForAllLots;
        /// <summary>
        /// Set only at the end of Start. It tells SetAuctionModel whether the bindings and services
        /// are ready for ProcessAuctionModel.
        /// </summary>
        private bool started;

        private IGlobalPreloader blocker;

        private IRawLocalizationDataProvider localization;
        private ILocalizationService localizationService;


        private void Start()
        {
            blocker = MainConvergence.Ask<IGlobalPreloader>();
            localization = MainConvergence.Ask<IRawLocalizationDataProvider>();
            localizationService = MainConvergence.Ask<ILocalizationService>();
            // Must run before Clear below, which overwrites the title field through
            // UpdateItemTitleText.
            originalTitleText = bindings.ItemTitleField.text;
            originalTitleColor = bindings.ItemTitleField.color;
            itemsFactory = MainConvergence.Ask<IItemsFactory>();
            uiManager = MainConvergence.Ask<IUiManager>();
            messageDisplay = MainConvergence.Ask<IMessageDisplay>();
            bindings.ClearButton.onClick.AddListener(Clear);
            bindings.CommitButton.onClick.AddListener(Commit);
            bindings.InventoryItemContextButtonClickNotifier.OnItemContextButtonClick += HandleInventoryItemContextButtonClick;
            bindings.DurationDropdown.onValueChanged.AddListener(_ => UpdateTax());
            // Lot count changes the all-lots tax, so the amount is refreshed, the steppers
            // re-clamped and the tax recomputed.
            bindings.NumberOfLotsStepper.OnValueChange += _ =>
            {
                UpdateCurrentItemAmountValue();
                ClampSteppers();
                UpdateTax();
            };
            Clear();
            ClampSteppers();
            started = true;
            // A model set before Start was only stored by SetAuctionModel, so it is processed
            // here.
            if (auctionModel != null)
            {
                ProcessAuctionModel();
                bindings.InventoryController.Reload();
            }
        }

        /// <summary>
        /// Recomputes the lower bounds of the starting bid and the bid step, and the upper bound of
        /// the bid step, from the current item. Example in coin mode: CostCoins 150,
        /// DurabilityCostFactor 0.9, amount 1, MinimumPriceBase 10, MinimumPricePercent 0.05 gives
        /// 10 + 0.05 * 135 = 16.75, which is rounded up to 17. In crystal mode the fraction is kept
        /// for the 0.01-step crystal stepper.
        /// </summary>
        private void ClampSteppers()
        {
            decimal currentMinimumBidCrystals = default;
            if (currentItem != null)
            {
                decimal costByOne = currentItem.Model.DurabilityCostFactor * (auctionModel.IsCrystal ? currentItem.Model.CostPremiums : currentItem.Model.CostCoins);
                currentMinimumBidCrystals = auctionModel.MinimumPriceBase + auctionModel.MinimumPricePercent * costByOne * currentItemAmount;
                if (!auctionModel.IsCrystal)
                {
                    currentMinimumBidCrystals = Math.Ceiling(currentMinimumBidCrystals);
                }
            }
            // Both coin and crystal steppers get the bound whatever the mode. Each receives its
            // own current value back. The long cast only drops a fraction in crystal mode, since
            // coin mode was already rounded up.
            bindings.StartingBidCoinsMultiStepper.SetValuesWithoutNotify((long)currentMinimumBidCrystals, long.MaxValue, bindings.StartingBidCoinsMultiStepper.GetCurrentValue());
            bindings.StartingBidCrystalsStepper.SetValuesWithoutNotify(currentMinimumBidCrystals, new decimal(int.MaxValue), bindings.StartingBidCrystalsStepper.CurrentValue, new decimal(1, 0, 0, false, 2));
            int currentMinimumForStep = 0;
            int currentMaximumForStep = int.MaxValue;
            // The bid-step range follows the same base-plus-percent rule with separate min and max
            // rates, and is rounded up to whole units in both modes. With no item it stays 0 to
            // int.MaxValue.
            if (currentItem != null)
            {
                decimal costByOne = auctionModel.IsCrystal ? currentItem.Model.CostPremiums : currentItem.Model.CostCoins;
                currentMinimumForStep = (int)Math.Ceiling(auctionModel.BidStepMinimumBase + auctionModel.BidStepMinimumPercent * costByOne * currentItem.Model.DurabilityCostFactor * currentItemAmount);
                currentMaximumForStep = (int)Math.Ceiling(auctionModel.BidStepMaximumBase + auctionModel.BidStepMaximumPercent * costByOne * currentItem.Model.DurabilityCostFactor * currentItemAmount);
            }
            bindings.BidStepCoinsMultiStepper.SetValuesWithoutNotify(currentMinimumForStep, currentMaximumForStep, bindings.BidStepCoinsMultiStepper.GetCurrentValue());
            bindings.BidStepCrystalsStepper.SetValuesWithoutNotify(currentMinimumForStep, currentMaximumForStep, bindings.BidStepCrystalsStepper.CurrentValue, new decimal(1, 0, 0, false, 2));
        }

        /// <summary>
        /// Before Start this only stores the model. Afterwards it rebuilds the duration list,
        /// reloads the inventory with the new request variant and re-clamps.
        /// </summary>
        internal override void SetAuctionModel(AuctionInstanceModel model)
        {
            auctionModel = model;
            if (started)
            {
                ProcessAuctionModel();
                bindings.InventoryController.Reload();
                ClampSteppers();
            }
        }

        /// <summary>
        /// Shows the objects for the current mode and points the inventory at the crystal or
        /// auction variant. It rebuilds the duration dropdown from the model's lifetimes sorted by
        /// seconds. A lifetime of 90000 seconds becomes "1 &lt;days word&gt; 1 &lt;hours word&gt;
        /// ". Zero parts are skipped and leftover seconds are dropped.
        /// </summary>
        private void ProcessAuctionModel()
        {
            bindings.ActiveIfCoinMode.ForEach(element => element.SetActive(!auctionModel.IsCrystal));
            bindings.ActiveIfPremiumMode.ForEach(element => element.SetActive(auctionModel.IsCrystal));
            bindings.DurationDropdown.ClearOptions();
            bindings.InventoryController.RequestVariant = auctionModel.IsCrystal ? InventoryRequestVariants.Crystals : InventoryRequestVariants.Auction;
            int i = 0;
            durationDropdownValueToLifetimeData.Clear();
            var sortedLifetimes = auctionModel.Lifetimes.ToList();
            sortedLifetimes.Sort((a, b) => a.Seconds < b.Seconds ? -1 : a.Seconds > b.Seconds ? 1 : 0);
            foreach (var lifetimeData in sortedLifetimes)
            {
                TimeSpan time = TimeSpan.FromSeconds(lifetimeData.Seconds);
                string timeLocalized = "";
                if (time.Days > 0)
                {
                    timeLocalized += time.Days + " " + localizationService.LocalizeNumeralsDeclension(time.Days, "timeEndings.DaysDeclension") + " ";
                }
                if (time.Hours > 0)
                {
                    timeLocalized += time.Hours + " " + localizationService.LocalizeNumeralsDeclension(time.Hours, "timeEndings.HoursDeclension") + " ";
                }
                if (time.Minutes > 0)
                {
                    timeLocalized += time.Minutes + " " + localizationService.LocalizeNumeralsDeclension(time.Minutes, "timeEndings.MinutesDeclension") + " ";
                }
                bindings.DurationDropdown.options.Add(new TMP_Dropdown.OptionData(timeLocalized));
                durationDropdownValueToLifetimeData.Add(i, lifetimeData);
                ++i;
            }
            // Preselects the last, longest duration, matching what Clear does.
            bindings.DurationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;
        }

        /// <summary>
        /// No item means nothing to send. Clan-money listing is refused before the blocker starts,
        /// so no LoadEnd is needed on that path.
        /// </summary>
        private void Commit()
        {
            if (currentItem == null)
            {
                return;
            }
            if (auctionModel.UseClanMoney)
            {
                MainConvergence.Ask<IMessageDisplay>().ShowMessage(localization.GetLocalizedString("Auction.NoAddLotByClan"));
                return;
            }

            // Both the success and failure callbacks call LoadEnd to balance this.
            blocker.LoadBegin();


            string url = MainConvergence.Ask<AuctionInstancePathsProvider>().AuctionAddNewLotUrl;
            // Each price comes from the stepper of the active mode. Crystal decimals use the
            // invariant culture so the separator is always a dot.
            url += "?initial_price=" + (auctionModel.IsCrystal ? bindings.StartingBidCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture) : bindings.StartingBidCoinsMultiStepper.GetCurrentValue().ToString());
            url += "&item_id=" + currentItem.Model.Id;
            url += $"&item_cnt={currentItemAmount}";
            url += $"&lot_cnt={bindings.NumberOfLotsStepper.GetCurrentValue()}";
            url += $"&lot_lifetime={durationDropdownValueToLifetimeData[bindings.DurationDropdown.value].Seconds}";
            url += "&min_bid_step=" + (auctionModel.IsCrystal ? bindings.BidStepCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture) : bindings.BidStepCoinsMultiStepper.GetCurrentValue().ToString());
            url += $"&expected_tax={currentTaxPerOneLot}";
            url += "&buyout_price=" + (auctionModel.IsCrystal ? bindings.BuyoutCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture) : bindings.BuyoutCoinsMultiStepper.GetCurrentValue().ToString());
            MainConvergence.Ask<IXmlLoader>().FetchAsync(url, (doc) =>
            {
                blocker.LoadEnd();
                // A missing document or missing error attribute yields null. "0" means success,
                // any other value is shown to the player as is, and null falls to the last branch.
                XAttribute errorXElement = doc?.Element("root")?.Attribute("error");
                string error = errorXElement?.Value;
                if (error == "0")
                {
                    
                    Clear();
                    messageDisplay.ShowMessage(localization.GetLocalizedString("Auction.NewLotView_onModelNewLotComplete"));
                    if (auctionModel.UseClanMoney)
                    {
                        if (auctionModel.IsCrystal)
                        {
                            auctionModel.ClanCrystals -= currentTaxPerOneLot;
                        }
                        else
                        {
                            auctionModel.ClanCoins -= currentTaxPerOneLot;
                        }
                    }
                    MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    MainConvergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
                }
                else if (error != null)
                {
                    messageDisplay.ShowMessage(error);
                }
                else
                {
                    Clear();
                    MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    MainConvergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
                    MainConvergence.Ask<IBugReporter>().SendSilentBugReport("Error is null.", "Error is null. Not fatal.", true);
                }
            }, (error) =>
            {
                // Transport failure: only a connection message is shown and the form keeps its
                // values.
                messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
                blocker.LoadEnd();
            }, false);
        }

        /// <summary>
        /// In crystal mode, items without a premium cost are ignored. Stacks above one go through
        /// the count window, whose callback passes the chosen model to SetModel. Single items use
        /// an unmodified clone.
        /// </summary>
        private void HandleInventoryItemContextButtonClick(IItem clickedItem)
        {
            if (auctionModel.IsCrystal && clickedItem.Model.CostPremiums <= 0)
            {
                return;
            }
            if (clickedItem.Model.Amount > 1)
            {
                IItemCountWindow itemCountWindow = uiManager.OpenArbitraryUi(Uis.ItemCountWindow).GetComponent<IItemCountWindow>();
                itemCountWindow.Set(localization.GetLocalizedString("formManager.seletc_items_count"), (_, modifiedModel) => SetModel(modifiedModel), null);
                itemCountWindow.SetItem(clickedItem.Model, false, -1, -1, -1);
            }
            else
            {
                SetModel(clickedItem.Model.CloneUnmodified());
            }
        }

        /// <summary>
        /// Clear runs first so the previous pooled item is returned and the steppers reset.
        /// Clamping and tax then use the new item's amount.
        /// </summary>
        private void SetModel(IItemModel modifiedModel)
        {
            Clear();
            SetCurrentItem(modifiedModel);
            ClampSteppers();
            UpdateTax();
        }

        /// <summary>
        /// The pooled item is parented under ItemContainer. Clicking its context button calls
        /// HandleCurrentItemContextButtonClick, which clears the panel.
        /// </summary>
        private void SetCurrentItem(IItemModel itemModel)
        {
            currentItem = itemsFactory.ProduceRegularItemFromPool(itemModel, bindings.ItemContainer.transform);
            currentItem.Model.AddTag(ItemTags.ClanInventoryItem);
            UpdateCurrentItemAmountValue();
            currentItemContextButtonClickNotifier = currentItem.ContextButtonClickNotifier;
            currentItemContextButtonClickNotifier.OnItemContextButtonClick += HandleCurrentItemContextButtonClick;
            UpdateItemTitleText();
            bindings.CommitButton.interactable = true;
        }

        private void UpdateCurrentItemAmountValue() => currentItemAmount = currentItem == null ? 0 : currentItem.Model.Amount > 0 ? currentItem.Model.Amount : 1;

        private void HandleCurrentItemContextButtonClick(IItem item) => Clear();

        /// <summary>
        /// Unsubscribes before returning the item to the pool, so a reused pooled item no longer
        /// calls back into this panel.
        /// </summary>
        private void RemoveCurrentItem()
        {
            if (currentItemContextButtonClickNotifier != null)
            {
                currentItemContextButtonClickNotifier.OnItemContextButtonClick -= HandleCurrentItemContextButtonClick;
                currentItemContextButtonClickNotifier = null;
            }
            if (currentItem != null)
            {
                itemsFactory.ReturnItemToPool(currentItem);
                currentItem = null;
            }
            bindings.CommitButton.interactable = false;
            UpdateCurrentItemAmountValue();
            UpdateItemTitleText();
        }
        
        /// <summary>
        /// Resets lots to 1 within 1..99 and the duration to the longest. Every money stepper goes
        /// to 0, crystal ones with a 0.01 step. The ClampSteppers and UpdateTax calls then see no
        /// item and leave the minimums and tax at 0.
        /// </summary>
        private void Clear()
        {
            RemoveCurrentItem();
            bindings.NumberOfLotsStepper.SetValuesWithoutNotify(1, 99, 1, 1);
            bindings.DurationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;
            bindings.StartingBidCoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, 0);
            bindings.BuyoutCoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, 0);
            bindings.BidStepCoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, 0);
            bindings.StartingBidCrystalsStepper.SetValuesWithoutNotify(0, new decimal(int.MaxValue), 0, new decimal(1, 0, 0, false, 2));
            bindings.BuyoutCrystalsStepper.SetValuesWithoutNotify(0, new decimal(int.MaxValue), 0, new decimal(1, 0, 0, false, 2));
            bindings.BidStepCrystalsStepper.SetValuesWithoutNotify(0, new decimal(int.MaxValue), 0, new decimal(1, 0, 0, false, 2));
            ClampSteppers();
            UpdateTax();
        }

        private void UpdateItemTitleText()
        {
            bindings.ItemTitleField.text = currentItem?.Model.Title ?? originalTitleText;
            bindings.ItemTitleField.color = currentItem?.Model.Color ?? originalTitleColor;
        }

        /// <summary>
        /// Per-lot tax is TaxBase + TaxPercent * cost * amount, then discounted and rounded up.
        /// Cost is the durability factor times the floored premium or coin cost, truncated to long.
        /// Example: base 5, percent 0.02, cost 135, amount 2 gives 10.4; a 0.1 discount gives 9.36,
        /// which rounds up to 10, and 3 lots give 30.
        /// </summary>
        private void UpdateTax()
        {
            currentTaxPerOneLot = 0;
            if (currentItem != null)
            {
                AuctionLifetimeData lifetime = durationDropdownValueToLifetimeData[bindings.DurationDropdown.value];
                long cost = (long)(currentItem.Model.DurabilityCostFactor * (auctionModel.IsCrystal ? Math.Floor(currentItem.Model.CostPremiums) : currentItem.Model.CostCoins));
                decimal taxPerOneForNoDiscount = lifetime.TaxBase + lifetime.TaxPercent * cost * currentItemAmount;
                int taxPerOneWithDiscount = (int)Math.Ceiling(taxPerOneForNoDiscount * (1 - auctionModel.TaxDiscountPercent));
                currentTaxPerOneLot = taxPerOneWithDiscount;
                currentTaxForAllLots = taxPerOneWithDiscount * bindings.NumberOfLotsStepper.GetCurrentValue();
            }
            else
            {
                currentTaxPerOneLot = 0;
                currentTaxForAllLots = 0;
            }
            // Both displays get the all-lots total, one in its first value slot and one in its
            // second.
            bindings.TaxCoinsMoneyDisplay.UpdateFromValues(currentTaxForAllLots, 0, 0, 0);
            bindings.TaxCrystalsMoneyDisplay.UpdateFromValues(0, currentTaxForAllLots, 0, 0);
        }
    }
}
