/*
 * Drives a dialog for bidding on, or buying out, one auction lot in either coins or crystals.
 * Setup must run before anything else: it stores the auction and lot models, shows one
 * bid-or-buyout group and one coins-or-crystals group, fills the item and seller fields and
 * configures the matching stepper. In bid mode each stepper change recomputes the tax and the
 * current-bid display. UpdateTax keeps the rounded tax in currentTax, and the commit handler sends
 * it as expected_tax along with the lot id, bid price and clan flag. A response with error "0"
 * notifies every bid responder, refreshes the player model and closes this UI; any other result
 * shows a message.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Auction.Instance.MakeBid
{
	internal class AuctionMakeBidCompound : ConvergedMonoBehaviour, IPlayerIdProvider
	{
		#region Bindings
		
		[SerializeField] private AuctionMakeBidBindings bindings;

		#endregion
		
		/// <summary>
		/// Template captured from the seller field's initial text; Setup replaces %name and %level
		/// in it rather than in the field itself.
		/// </summary>
		private string sellerTextFieldFormat;

		private AuctionInstanceModel auctionModel;
		private AuctionLotModel lotModel;

		/// <summary>
		/// Last tax from UpdateTax, already rounded up; posted as expected_tax when the bid is
		/// committed.
		/// </summary>
		private long currentTax;


		protected override void Awake()
		{
			base.Awake();

			// Read in Awake, before Setup overwrites the field, so the placeholders are still
			// present.
			sellerTextFieldFormat = bindings.SellerNicknameField.text;
		}


		public void Setup(AuctionInstanceModel auctionModel, AuctionLotModel lotModel, bool buyoutMode)
		{
			this.auctionModel = auctionModel;
			this.lotModel = lotModel;

			bindings.CommitButton.onClick.AddListener(HandleCommitButtonClick);

			// All four groups are switched on first so each branch below only has to hide the
			// unused side, leaving one bid-or-buyout group and one currency group visible.
			bindings.ActiveIfBidMode.ForEach(element => element.SetActive(true));
			bindings.ActiveIfBuyoutMode.ForEach(element => element.SetActive(true));

			bindings.ActiveIfCoinsMode.ForEach(element => element.SetActive(true));
			bindings.ActiveIfCrystalsMode.ForEach(element => element.SetActive(true));

			if (buyoutMode)
			{
				bindings.ActiveIfBidMode.ForEach(element => element.SetActive(false));
			}
			else
			{
				bindings.ActiveIfBuyoutMode.ForEach(element => element.SetActive(false));
			}

			if (auctionModel.IsCrystal)
			{
				bindings.ActiveIfCoinsMode.ForEach(element => element.SetActive(false));
			}
			else
			{
				bindings.ActiveIfCrystalsMode.ForEach(element => element.SetActive(false));
			}

			bindings.Item.Model = lotModel.Item;
			bindings.ItemNameField.text = lotModel.Item.Title;
			bindings.CategoryField.text = lotModel.Item.ItemType;
			// Example: with the template "%name [%level]", owner "Ann" and level 12, the field
			// shows "Ann [12]".
			bindings.SellerNicknameField.text = sellerTextFieldFormat
				.Replace("%name", lotModel.OwnerNickname)
				.Replace("%level", lotModel.OwnerLevel.ToString());

			if (auctionModel.IsCrystal)
			{
				if (buyoutMode)
				{
					// Buyout mode shows the fixed buyout price once and attaches no change
					// handlers, so this display does not follow the stepper.
					bindings.CurrentBidCrystalsDisplay.UpdateFromValues(0L, lotModel.BuyoutPrice, 0L, 0L);
					bindings.CrystalsNumericStepper.SetValuesWithoutNotify(0M, 2147483647M,
						(int)lotModel.BuyoutPrice, 1M);
				}
				else
				{
					// The lower bound is the next valid bid, so current bid 100 with minimum step
					// 10 gives 110; the stepper's own value argument is 0.
					bindings.CrystalsNumericStepper.SetValuesWithoutNotify(
						(int)(lotModel.BidPrice + lotModel.MinimumBidStep),
						2147483647M,
						0M,
						1M);

					// SetValuesWithoutNotify raises no events, so these handlers do not fire for
					// the initial values; the direct call below fills the display.
					bindings.CrystalsNumericStepper.OnValueChangeDecimal += _ => UpdateTax();
					bindings.CrystalsNumericStepper.OnValueChangeDecimal += _ => UpdateCurrentBidDisplays();

					UpdateCurrentBidDisplays();
				}
			}
			else
			{
				if (buyoutMode)
				{
					bindings.CurrentBidCoinsDisplay.UpdateFromValues(lotModel.BuyoutPrice, 0M, 0L, 0L);
					bindings.CoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, lotModel.BuyoutPrice);
				}
				else
				{
					bindings.CoinsMultiStepper.SetValuesWithoutNotify(
						lotModel.BidPrice + lotModel.MinimumBidStep,
						long.MaxValue,
						0);

					bindings.CoinsMultiStepper.OnValueChange += _ => UpdateTax();
					bindings.CoinsMultiStepper.OnValueChange += _ => UpdateCurrentBidDisplays();

					UpdateCurrentBidDisplays();
				}
			}

			// Runs for both modes; in buyout mode this is the only tax computation, because no
			// stepper handlers are attached.
			UpdateTax();
		}

		private void UpdateCurrentBidDisplays()
		{
			if (auctionModel.IsCrystal)
			{
				// Crystals go in the second argument of UpdateFromValues and coins in the first,
				// as with the other money displays in this class.
				bindings.CurrentBidCrystalsDisplay.UpdateFromValues(0L, bindings.CrystalsNumericStepper.GetCurrentValue(), 0L, 0L);
			}
			else
			{
				bindings.CurrentBidCoinsDisplay.UpdateFromValues(bindings.CoinsMultiStepper.GetCurrentValue(), 0M, 0L, 0L);
			}
		}

		/// <summary>
		/// Tax is BuyTaxBase plus BuyTaxPercent times the chosen price, reduced by
		/// TaxDiscountPercent only when clan money is not used, then rounded up.
		/// </summary>
		private void UpdateTax()
		{
			var priceForTax = auctionModel.IsCrystal
				? bindings.CrystalsNumericStepper.GetCurrentValue()
				: bindings.CoinsMultiStepper.GetCurrentValue();

			var taxBase = auctionModel.BuyTaxBase;
			var taxPercent = auctionModel.BuyTaxPercent;
			var discount = auctionModel.TaxDiscountPercent;

			var totalTax = taxBase + taxPercent * priceForTax;

			if (!auctionModel.UseClanMoney)
			{
				totalTax *= 1M - discount;
			}

			// Example: base 5, percent 0.05 and price 110 give 10.5; a discount of 0.2 gives 8.4,
			// which rounds up to 9.
			currentTax = (long) Math.Ceiling(totalTax);

			if (auctionModel.IsCrystal)
			{
				bindings.TaxCrystalsDisplay.UpdateFromValues(0L, currentTax, 0L, 0L);
			}
			else
			{
				bindings.TaxCoinsDisplay.UpdateFromValues(currentTax, 0M, 0L, 0L);
			}
		}

		/// <summary>
		/// Posts the lot id, chosen price, expected tax and clan flag as form fields to the bid
		/// URL.
		/// </summary>
		private void HandleCommitButtonClick()
		{
			var url = Convergence.Ask<AuctionInstancePathsProvider>().BidUrl;

			var d = new Dictionary<string, string>();

			d.Add("lot_id", lotModel.LotId);
			d.Add("bid_price", auctionModel.IsCrystal
				? bindings.CrystalsNumericStepper.GetCurrentValue().ToString()
				: bindings.CoinsMultiStepper.GetCurrentValue().ToString());
			d.Add("expected_tax", currentTax.ToString());
			d.Add("buyByClan", auctionModel.UseClanMoney ? "1" : "0");

			var provider = Convergence.Ask<XmlDataProvider>();

			// Every LoadBegin is matched by a LoadEnd in both the success and failure callbacks,
			// so the preloader is released either way.
			Convergence.Ask<IGlobalPreloader>().LoadBegin();

			provider.FetchAsync(url, d, xDocument =>
			{
				Convergence.Ask<IGlobalPreloader>().LoadEnd();

				// A missing document, root or attribute yields null, which goes to the message
				// branch.
				var error = xDocument?.Root?.Attribute("error")?.Value;

				if (error == "0")
				{
					Convergence.AskAll<IAfterAuctionBidResponder>().ForEach(responder => responder.RespondOnAfterAuctionBid());

					Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
					Convergence.Ask<IUiManager>().CloseUiInstance(gameObject);
				}
				else
				{
					Convergence.Ask<IMessageDisplay>().ShowMessage(error);
				}
			}, errorMessage =>
			{
				Convergence.Ask<IGlobalPreloader>().LoadEnd();

				Convergence.Ask<IMessageDisplay>().ShowMessage(errorMessage);
			});
		}

		/// <summary>
		/// Reports the lot owner's id, so IPlayerIdProvider consumers see the seller.
		/// </summary>
		public long GetPlayerId() => lotModel.OwnerId;
	}
}
