/*
 * Builds the form for listing an inventory item as a new auction lot. Start resolves services and
 * wires buttons and steppers. If SetAuctionModel was called earlier, Start applies that model; a
 * call after Start applies it at once, so either order works. Picking an inventory item, after
 * choosing a count for stacks, replaces the current item. ClampSteppers then derives the minimum
 * starting bid and bid-step bounds from the item's cost, and UpdateTax derives the listing tax
 * from the chosen duration. Commit puts all values into a query string; on error "0" it clears the
 * form and reloads player and inventory data.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZenbeRix.Common.Scripts.ItemCountWindow;
using com.rensavik.Unity.Converged;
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
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.BugReporterProxy.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Auction.Instance.NewLotContent
{
	internal class AuctionNewLotContentCompound : ConvergedMonoBehaviour
	{
		#region Bindings
		
		[SerializeField] private AuctionNewLotContentBindings bindings;

		#endregion

		/// <summary>
		/// Pooled item placed in ItemContainer, or null when nothing is chosen; most methods branch
		/// on this.
		/// </summary>
		private IItem currentItem;

		private AuctionInstanceModel auctionModel;
		private IItemsFactory itemsFactory;
		private IRawLocalizationDataProvider localizations;
		/// <summary>
		/// Kept so the handler can be unsubscribed before the item goes back to the pool.
		/// </summary>
		private IItemContextButtonClickNotifier currentItemContextButtonClickNotifier;

		/// <summary>
		/// Title text and color from the scene, restored whenever no item is selected.
		/// </summary>
		private string originalTitleText;
		private Color originalTitleColor;
		private IMessageDisplay messageDisplay;
		/// <summary>
		/// Per-lot tax is posted as expected_tax; the all-lots tax (per-lot times lot count) is
		/// what the displays show.
		/// </summary>
		private int currentTaxPerOneLot;
		private int currentTaxForAllLots;
		/// <summary>
		/// Set at the end of Start so SetAuctionModel knows the bindings and the lifetime map are
		/// ready.
		/// </summary>
		private bool started;

		/// <summary>
		/// Maps dropdown option index to lifetime; rebuilt in ascending order of seconds by
		/// ProcessAuctionModel.
		/// </summary>
		private Dictionary<int, AuctionInstanceModel.LotLifetimeData> durationDropdownValueToLifetimeData;
		/// <summary>
		/// 0 without an item; otherwise the model's amount, or 1 when that amount is 0 or less.
		/// </summary>
		private int currentItemAmount;
		private IRawLocalizationDataProvider localization;

		private void Start()
		{
			localization = Convergence.Ask<IRawLocalizationDataProvider>();
			// Created before Clear, which reads its Count to reset the duration dropdown.
			durationDropdownValueToLifetimeData = new Dictionary<int, AuctionInstanceModel.LotLifetimeData>();

			originalTitleText = bindings.ItemTitleField.text;
			originalTitleColor = bindings.ItemTitleField.color;

			itemsFactory = Convergence.Ask<IItemsFactory>();
			localizations = Convergence.Ask<IRawLocalizationDataProvider>();
			messageDisplay = Convergence.Ask<IMessageDisplay>();

			bindings.ClearButton.onClick.AddListener(Clear);
			bindings.CommitButton.onClick.AddListener(Commit);

			bindings.InventoryItemContextButtonClickNotifier.OnItemContextButtonClick +=
				HandleInventoryItemContextButtonClick;

			bindings.DurationDropdown.onValueChanged.AddListener(_ => UpdateTax());

			// A new lot count changes currentItemAmount and the bounds before the tax is
			// recomputed, so these three steps run in this order.
			bindings.NumberOfLotsStepper.OnValueChange += _ =>
			{
				UpdateCurrentItemAmountValue();
				ClampSteppers();
				UpdateTax();
			};

			// Clear can run before any model is set because ClampSteppers and UpdateTax read
			// auctionModel only when an item is selected, and RemoveCurrentItem leaves none.
			Clear();
			ClampSteppers();

			started = true;

			if (auctionModel != null)
			{
				ProcessAuctionModel();
				bindings.InventoryController.Reload();
			}
		}

		/// <summary>
		/// Derives the minimum starting bid and the bid-step range from the selected item; with no
		/// item the minimum is 0 and the step range is 0 to int.MaxValue.
		/// </summary>
		private void ClampSteppers()
		{
			var remap = 0.0M;

			if (currentItem != null)
			{
				var priceBase = currentItem.Model.DurabilityCostFactor *
				                (auctionModel.IsCrystal ? currentItem.Model.CostPremiums : (decimal)currentItem.Model.CostCoins);

				// The base is added once and only the percent part scales with amount: base 10,
				// percent 0.1, coin cost 200, durability factor 0.5 and amount 3 give 10 + 0.1 ×
				// 100 × 3 = 40.
				remap = (decimal)auctionModel.MinimumPriceBase + (auctionModel.MinimumPricePercent * priceBase) * currentItemAmount;

				// Coin prices are whole numbers, so the bound is rounded up; crystal bounds keep
				// their fraction for the 0.01 step.
				if (!auctionModel.IsCrystal)
				{
					remap = Math.Ceiling(remap);
				}
			}

			// Only the bounds change; each stepper's current value is passed back as it is.
			bindings.StartingBidCoinsMultiStepper.SetValuesWithoutNotify(
				(long)remap,
				long.MaxValue,
				bindings.StartingBidCoinsMultiStepper.GetCurrentValue());

			bindings.StartingBidCrystalsStepper.SetValuesWithoutNotify(
				remap,
				2147483647M,
				bindings.StartingBidCrystalsStepper.CurrentValue,
				0.01M);

			var stepMinimum = 0;
			var stepMaximum = int.MaxValue;

			if (currentItem != null)
			{
				var factor = auctionModel.IsCrystal ? currentItem.Model.CostPremiums : currentItem.Model.CostCoins;

				// Both step bounds follow the same formula with their own base and percent and are
				// rounded up; the crystal stepper receives the same integer bounds.
				stepMinimum = (int)Math.Ceiling(
					(decimal)auctionModel.BidStepMinimumBase +
					auctionModel.BidStepMinimumPercent * factor * currentItem.Model.DurabilityCostFactor * currentItemAmount);

				stepMaximum = (int)Math.Ceiling(
					(decimal)auctionModel.BidStepMaximumBase +
					auctionModel.BidStepMaximumPercent * factor * currentItem.Model.DurabilityCostFactor * currentItemAmount);
			}

			bindings.BidStepCoinsMultiStepper.SetValuesWithoutNotify(
				stepMinimum,
				stepMaximum,
				bindings.BidStepCoinsMultiStepper.GetCurrentValue());

			bindings.BidStepCrystalsStepper.SetValuesWithoutNotify(
				stepMinimum,
				stepMaximum,
				bindings.BidStepCrystalsStepper.CurrentValue,
				0.01M);
		}

		/// <summary>
		/// Before Start the model is only stored, and Start applies it; after Start it is applied
		/// now.
		/// </summary>
		internal void SetAuctionModel(AuctionInstanceModel model)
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
		/// Shows the coin or crystal groups, selects the inventory request variant and rebuilds the
		/// duration options from the model's lifetimes.
		/// </summary>
		private void ProcessAuctionModel()
		{
			bindings.ActiveIfCoinMode.ForEach(element => element.SetActive(!auctionModel.IsCrystal));
			bindings.ActiveIfPremiumMode.ForEach(element => element.SetActive(auctionModel.IsCrystal));

			bindings.DurationDropdown.ClearOptions();

			bindings.InventoryController.RequestVariant = auctionModel.IsCrystal
				? InventoryRequestVariants.MarketLots
				: InventoryRequestVariants.MarketCoinLots;

			var optionsCounter = 0;

			durationDropdownValueToLifetimeData.Clear();

			var lifetimes = auctionModel.Lifetimes.ToList();
			// Sorting by seconds makes the last option the longest lifetime, which is what both
			// this method and Clear select.
			lifetimes.Sort((a, b) => a.Seconds < b.Seconds ? -1 : a.Seconds > b.Seconds ? 1 : 0);

			foreach (var lifetime in lifetimes)
			{
				// Only days, hours and minutes go into the label: 90000 seconds gives "1 <day
				// ending> 1 <hour ending> ", and a lifetime under one minute gets an empty label.
				var timeSpan = TimeSpan.FromSeconds(lifetime.Seconds);

				var labelTextOption = "";

				if (timeSpan.Days > 0)
				{
					var key1 = localization.GetLocalizedString("timeEndings.d1");
					var key2 = localization.GetLocalizedString("timeEndings.d2");
					var key3 = localization.GetLocalizedString("timeEndings.d3");

					// SpellCountable.InRussian receives the count and three localized endings.
					labelTextOption += timeSpan.Days + " " + SpellCountable.InRussian(timeSpan.Days, key1, key2, key3) + " ";
				}

				if (timeSpan.Hours > 0)
				{
					var key1 = localization.GetLocalizedString("timeEndings.h1");
					var key2 = localization.GetLocalizedString("timeEndings.h2");
					var key3 = localization.GetLocalizedString("timeEndings.h3");

					labelTextOption += timeSpan.Hours + " " + SpellCountable.InRussian(timeSpan.Hours, key1, key2, key3) + " ";
				}

				if (timeSpan.Minutes > 0)
				{
					var key1 = localization.GetLocalizedString("timeEndings.m1");
					var key2 = localization.GetLocalizedString("timeEndings.m2");
					var key3 = localization.GetLocalizedString("timeEndings.m3");

					labelTextOption += timeSpan.Minutes + " " + SpellCountable.InRussian(timeSpan.Minutes, key1, key2, key3) + " ";
				}

				bindings.DurationDropdown.options.Add(new TMPro.TMP_Dropdown.OptionData(labelTextOption));
				// Keys follow the order in which options are added, so a dropdown value indexes
				// the map directly.
				durationDropdownValueToLifetimeData.Add(optionsCounter, lifetime);

				optionsCounter++;
			}

			bindings.DurationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;
		}

		/// <summary>
		/// Does nothing without an item and refuses listing with clan money before the UI is
		/// blocked.
		/// </summary>
		private void Commit()
		{
			if (currentItem == null)
			{
				return;
			}

			if (auctionModel.UseClanMoney)
			{
				Convergence.Ask<IMessageDisplay>()
					.ShowMessage(localization.GetLocalizedString("Auction.NoAddLotByClan"));

				return;
			}

			blockUI();

			var url = Convergence.Ask<AuctionInstancePathsProvider>().AddNewLotUrl;

			// Crystal values are formatted with the invariant culture so the decimal separator
			// does not depend on the device locale.
			url += "?initial_price=" + (auctionModel.IsCrystal
				       ? bindings.StartingBidCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture)
				       : bindings.StartingBidCoinsMultiStepper.GetCurrentValue().ToString());

			url += "&item_id=" + currentItem.Model.Id;
			url += $"&item_cnt={currentItemAmount}";
			url += $"&lot_cnt={bindings.NumberOfLotsStepper.GetCurrentValue()}";
			url += $"&lot_lifetime={durationDropdownValueToLifetimeData[bindings.DurationDropdown.value].Seconds}";

			url += "&min_bid_step=" + (auctionModel.IsCrystal
				       ? bindings.BidStepCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture)
				       : bindings.BidStepCoinsMultiStepper.GetCurrentValue().ToString());

			// The server gets the tax for one lot, not currentTaxForAllLots.
			url += $"&expected_tax={currentTaxPerOneLot}";

			url += "&buyout_price=" + (auctionModel.IsCrystal
				       ? bindings.BuyoutCrystalsStepper.CurrentValue.ToString(CultureInfo.InvariantCulture)
				       : bindings.BuyoutCoinsMultiStepper.GetCurrentValue().ToString());

			Convergence.Ask<XmlDataProvider>().FetchAsync(url, xDocument =>
			{
				// The UI is unblocked in both callbacks, pairing the blockUI call above.
				unblockUI();

				var error = xDocument?.Element("root")?.Attribute("error")?.Value;

				if (error == "0")
				{
					Clear();
					messageDisplay.ShowMessage(localizations.GetLocalizedString("Auction.NewLotView_onModelNewLotComplete"));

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

					Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
					Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
				}
				else if (error != null)
				{
					messageDisplay.ShowMessage(error);
				}
				else
				{
					Clear();

					Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
					Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());

					Convergence.Ask<IBugReporterProxy>()
						.SendSilentBugReport(
							"Error is null.",
							"Error is null. Not fatal.",
							true);
				}
			}, error =>
			{
				messageDisplay.ShowMessage(localization.GetLocalizedString("common.ConnectionError"));
				unblockUI();
			}, false);
		}

		/// <summary>
		/// In crystal mode, items with no premium cost are ignored. Stacked items first open the
		/// count window, which passes its modified model on; a single item uses an unmodified
		/// clone.
		/// </summary>
		private void HandleInventoryItemContextButtonClick(IItem clickedItem)
		{
			if (auctionModel.IsCrystal && (clickedItem.Model.CostPremiums <= decimal.Zero))
			{
				return;
			}

			if (clickedItem.Model.Amount > 1)
			{
				var itemCountWindow = Convergence.Ask<IItemCountWindow>();

				itemCountWindow.Show(
					localizations.GetLocalizedString("formManager.seletc_items_count"),
					localizations.GetLocalizedString("buttons.follow"),
					localizations.GetLocalizedString("buttons.close"),
					(originalModel, modifiedModel) => proceedWithItemModel(modifiedModel),
					null);

				itemCountWindow.SetItem(clickedItem.Model);
			}
			else
			{
				proceedWithItemModel(clickedItem.Model.CloneUnmodified());
			}

			// Clear runs first so the previous item returns to the pool and the steppers reset
			// before the new item's bounds and tax are set.
			void proceedWithItemModel(IItemModel itemModel)
			{
				Clear();
				SetCurrentItem(itemModel);
				ClampSteppers();
				UpdateTax();
			}
		}

		/// <summary>
		/// Takes a pooled item under ItemContainer, tags it MarketSell and subscribes to its
		/// context button, so clicking the placed item clears the form.
		/// </summary>
		private void SetCurrentItem(IItemModel itemModel)
		{
			currentItem = itemsFactory.ProduceRegularItemFromPool(itemModel, bindings.ItemContainer.transform);
			currentItem.Model.AddTag(ItemTags.MarketSell);

			UpdateCurrentItemAmountValue();

			currentItemContextButtonClickNotifier = currentItem.GameObject.GetComponent<IItemContextButtonClickNotifier>();

			currentItemContextButtonClickNotifier.OnItemContextButtonClick +=
				HandleCurrentItemContextButtonClick;

			UpdateItemTitleText();

			bindings.CommitButton.interactable = true;
		}

		/// <summary>
		/// Example: an item model with Amount 0 counts as 1; no item counts as 0.
		/// </summary>
		private void UpdateCurrentItemAmountValue()
		{
			currentItemAmount = currentItem == null ? 0 : currentItem.Model.Amount > 0 ? currentItem.Model.Amount : 1;
		}

		private void HandleCurrentItemContextButtonClick(IItem item)
		{
			Clear();
		}

		/// <summary>
		/// Unsubscribes before returning the item to the pool, so a reused instance does not call
		/// back into this form.
		/// </summary>
		private void RemoveCurrentItem()
		{
			if (currentItemContextButtonClickNotifier != null)
			{
				currentItemContextButtonClickNotifier.OnItemContextButtonClick -=
					HandleCurrentItemContextButtonClick;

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
		/// Resets the lot count to 1 within 1 to 99, selects the longest duration, zeroes every
		/// price stepper, then reapplies the bounds and tax.
		/// </summary>
		private void Clear()
		{
			RemoveCurrentItem();

			bindings.NumberOfLotsStepper.SetValuesWithoutNotify(
			        1M,
			        99M,
			        1M,
			        1M);

			bindings.DurationDropdown.value = durationDropdownValueToLifetimeData.Count - 1;

			bindings.StartingBidCoinsMultiStepper.SetValuesWithoutNotify(0L, long.MaxValue, 0);
			bindings.BuyoutCoinsMultiStepper.SetValuesWithoutNotify(0L, long.MaxValue, 0);
			bindings.BidStepCoinsMultiStepper.SetValuesWithoutNotify(0L, long.MaxValue, 0);

			bindings.StartingBidCrystalsStepper.SetValuesWithoutNotify(0M, 2147483647M, 0M, 0.01M);
			bindings.BuyoutCrystalsStepper.SetValuesWithoutNotify(0M, 2147483647M, 0M, 0.01M);
			bindings.BidStepCrystalsStepper.SetValuesWithoutNotify(0M, 2147483647M, 0M, 0.01M);

			ClampSteppers();
			UpdateTax();
		}

		private void UpdateItemTitleText()
		{
			bindings.ItemTitleField.text = currentItem?.Model.Title ?? originalTitleText;
			bindings.ItemTitleField.color = currentItem == null ? originalTitleColor : currentItem.Model.Color;
		}

		/// <summary>
		/// Per-lot tax is the lifetime's TaxBase plus TaxPercent times the whole-number price times
		/// the amount, discounted and rounded up. The price is the durability factor times the coin
		/// cost, or times the floored premium cost in crystal mode.
		/// </summary>
		private void UpdateTax()
		{
			currentTaxPerOneLot = 0;

			if (currentItem != null)
			{
				var lifetimeData = durationDropdownValueToLifetimeData[bindings.DurationDropdown.value];
				var currentPriceTotal = currentItem.Model.DurabilityCostFactor * (auctionModel.IsCrystal ? Math.Floor(currentItem.Model.CostPremiums) : currentItem.Model.CostCoins);
				var currentTaxBase = lifetimeData.TaxBase + (lifetimeData.TaxPercent * (long)currentPriceTotal)  * currentItemAmount;

				// Example: TaxBase 5, percent 0.02, price 250 and amount 2 give 15; a discount of
				// 0.2 gives 12, and 3 lots give an all-lots tax of 36.
				var discountedTaxBase = (int)Math.Ceiling(currentTaxBase * (1M - auctionModel.TaxDiscountPercent));

				currentTaxPerOneLot = discountedTaxBase;
				currentTaxForAllLots = discountedTaxBase * bindings.NumberOfLotsStepper.GetCurrentValue();
			}
			else
			{
				currentTaxPerOneLot = 0;
				currentTaxForAllLots = 0;
			}

			// Both displays receive the all-lots total, coins in the first argument and crystals
			// in the second.
			bindings.TaxCoinsMoneyDisplay.UpdateFromValues(currentTaxForAllLots, 0M,0L,0L);
			bindings.TaxCrystalsMoneyDisplay.UpdateFromValues(0L, currentTaxForAllLots,0L,0L);
		}
		
		/// <summary>
		/// Broadcasts to every registered IUIBlocker; Commit pairs this with unblockUI in both
		/// response callbacks.
		/// </summary>
		private void blockUI()
		{
			Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
		}

		private void unblockUI()
		{
			Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
		}
	}
}
