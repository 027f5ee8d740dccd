/*
 * Shows a bid or buyout form for an auction lot, in coins or crystals, and submits it. Setup needs
 * Awake to have cached the seller label template. It toggles mode-specific objects, fills labels
 * and configures the stepper for the auction's currency; in bid mode only, it subscribes UpdateTax
 * and UpdateCurrentBidDisplays to stepper changes. UpdateTax caches the computed tax in a field,
 * so HandleCommitButtonClick posts the figure last displayed alongside the active stepper's value
 * and the clan-money flag. The commit handler wraps the request in the global preloader and, on
 * success, notifies bid responders, refreshes the player model and closes this instance.
 */
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.Management.Abstractions;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.MakeBid
{
    internal class AuctionMakeBid : AbstractPlayerIdProvider
    {
        [SerializeField] private AuctionMakeBidBindings bindings;

        private string sellerTextFieldFormat;
        private AuctionInstanceModel auctionModel;
        private AuctionLotModel lotModel;

        /// <summary>
        /// Written only by UpdateTax and sent as expected_tax, so the server gets the tax shown at
        /// click time.
        /// </summary>
        private long currentTax;


        protected void Awake()
        {
            // Setup overwrites this label, so the template with its "%name" and "%level"
            // placeholders is read once here, before Setup runs.
            sellerTextFieldFormat = bindings.SellerNicknameField.text;
        }

        public void Setup(AuctionInstanceModel auctionModel, AuctionLotModel lotModel, bool buyoutMode)
        {
            this.auctionModel = auctionModel;
            this.lotModel = lotModel;

            // Commit button
            bindings.CommitButton.onClick.AddListener(HandleCommitButtonClick);

            // Mode-specific activations
            bindings.ActiveIfBidMode.ForEach(element => element.SetActive(true));
            bindings.ActiveIfBuyoutMode.ForEach(element => element.SetActive(true));
            bindings.ActiveIfCoinsMode.ForEach(element => element.SetActive(true));
            bindings.ActiveIfCrystalsMode.ForEach(element => element.SetActive(true));
            // All four groups were switched on first, then one group per axis is switched off. An
            // object listed in two groups stays visible only when both modes match, e.g. a
            // bid-and-coins object hides in buyout or crystal auctions.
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

            // Other fields
            bindings.Item.Model = lotModel.Item;
            bindings.ItemNameField.text = lotModel.Item.Title;
            bindings.CategoryField.text = lotModel.Item.ItemType;
            // Replaces "%name" and "%level" in the cached template with the owner's nickname and
            // level.
            bindings.SellerNicknameField.text = sellerTextFieldFormat
                .Replace("%name", lotModel.OwnerNickname)
                .Replace("%level", lotModel.OwnerLevel.ToString());

            // Inputs
            if (auctionModel.IsCrystal)
            {
                // Buyout in crystals: the display shows the buyout price and the stepper starts
                // there. No change handlers are attached, so the final UpdateTax computes tax on
                // the buyout price.
                if (buyoutMode)
                {
                    // Buyout, side effects call
                    bindings.CurrentBidCrystalsDisplay.UpdateFromValues(
                        coins: 0L,
                        crystals: lotModel.BuyoutPrice,
                        chests: 0L,
                        eliteChests: 0L
                    );

                    // Inputs setup
                    bindings.CrystalsNumericStepper.SetValuesWithoutNotify(
                        minValue: 0,
                        maxValue: int.MaxValue,
                        currentValue: (int)lotModel.BuyoutPrice,
                        step: 1
                    );
                }
                else
                {
                    // Inputs setup
                    bindings.CrystalsNumericStepper.SetValuesWithoutNotify(
                        minValue: (int)(lotModel.BidPrice + lotModel.MinimumBidStep),
                        maxValue: int.MaxValue,
                        currentValue: 0,
                        step: 1
                    );
                    // The minimum set above is the current bid plus the minimum step, e.g. 100 +
                    // 10 = 110; each later change recomputes tax, then the bid display.
                    bindings.CrystalsNumericStepper.OnValueChangeDecimal += _ => UpdateTax();
                    bindings.CrystalsNumericStepper.OnValueChangeDecimal += _ => UpdateCurrentBidDisplays();
                    // Update displays with side effects call
                    UpdateCurrentBidDisplays();
                }
            }
            else
            {
                // Coin mode mirrors the crystal branches with CoinsMultiStepper, which takes long
                // values and no step argument.
                if (buyoutMode)
                {
                    // Buyout, side effects call
                    bindings.CurrentBidCoinsDisplay.UpdateFromValues(
                        coins: lotModel.BuyoutPrice,
                        crystals: 0,
                        chests: 0L,
                        eliteChests: 0L
                    );

                    // Inputs setup
                    bindings.CoinsMultiStepper.SetValuesWithoutNotify(
                        minValue: 0,
                        maxValue: long.MaxValue,
                        currentValue: lotModel.BuyoutPrice
                    );
                }
                else
                {
                    // Inputs setup
                    bindings.CoinsMultiStepper.SetValuesWithoutNotify(
                        minValue: lotModel.BidPrice + lotModel.MinimumBidStep,
                        maxValue: long.MaxValue,
                        currentValue: 0
                    );
                    // Coin bids use the same minimum rule and the same two handlers as crystal
                    // bids.
                    bindings.CoinsMultiStepper.OnValueChange += _ => UpdateTax();
                    bindings.CoinsMultiStepper.OnValueChange += _ => UpdateCurrentBidDisplays();
                    // Update displays with side effects call
                    UpdateCurrentBidDisplays();
                }
            }
            // Runs after all four branches, so the tax display is filled even where no handler was
            // subscribed.
            UpdateTax();
        }

        /// <summary>
        /// Shows the active stepper's value in the display of the auction's currency and leaves the
        /// other currency's display as it was.
        /// </summary>
        private void UpdateCurrentBidDisplays()
        {
            if (auctionModel.IsCrystal)
            {
                bindings.CurrentBidCrystalsDisplay.UpdateFromValues(
                    coins: 0L,
                    crystals: bindings.CrystalsNumericStepper.GetCurrentValue(),
                    chests: 0L,
                    eliteChests: 0L
                );
            }
            else
            {
                bindings.CurrentBidCoinsDisplay.UpdateFromValues(
                    coins: bindings.CoinsMultiStepper.GetCurrentValue(),
                    crystals: 0,
                    chests: 0L,
                    eliteChests: 0L
                );
            }
        }

        private void UpdateTax()
        {
            // Tax is based on whichever stepper matches the auction currency.
            var activeStepperValue = auctionModel.IsCrystal
                ? bindings.CrystalsNumericStepper.GetCurrentValue()
                : bindings.CoinsMultiStepper.GetCurrentValue();
            var taxBase = auctionModel.BuyTaxBase;
            var percent = auctionModel.BuyTaxPercent;
            var taxDiscount = auctionModel.TaxDiscountPercent;

            var taxDecimal = taxBase + percent * activeStepperValue;
            // The discount applies only when paying personally, and clan purchases pay the full
            // rate. With base 5, percent 0.1 and a 200 bid, the clan pays 25, while a 0.5 discount
            // gives 12.5 personally.
            if (!auctionModel.UseClanMoney)
            {
                taxDecimal *= 1 - taxDiscount;
            }

            // Rounds up, so the personal 12.5 above becomes 13.
            currentTax = (long)Math.Ceiling(taxDecimal);

            if (auctionModel.IsCrystal)
            {
                bindings.TaxCrystalsDisplay.UpdateFromValues(
                    coins: 0L,
                    crystals: currentTax,
                    chests: 0L,
                    eliteChests: 0L
                );
            }
            else
            {
                bindings.TaxCoinsDisplay.UpdateFromValues(
                    coins: currentTax,
                    crystals: 0,
                    chests: 0L,
                    eliteChests: 0L
                );
            }
        }

        private void HandleCommitButtonClick()
        {
            var url = MainConvergence.Ask<AuctionInstancePathsProvider>().AuctionBidUrl;

            var parameters = new Dictionary<string, string>();
            parameters.Add("lot_id", lotModel.LotId);
            // The bid sent is the active stepper's value read at click time, not a cached one.
            parameters.Add("bid_price", auctionModel.IsCrystal
                ? bindings.CrystalsNumericStepper.GetCurrentValue().ToString()
                : bindings.CoinsMultiStepper.GetCurrentValue().ToString());
            parameters.Add("expected_tax", currentTax.ToString());
            // Tells the server whether the clan pays, matching the discount rule used in
            // UpdateTax.
            parameters.Add("buyByClan", auctionModel.UseClanMoney ? "1" : "0");

            var xmlLoader = MainConvergence.Ask<IXmlLoader>();
            // LoadBegin is matched by a LoadEnd in each of the two callbacks.
            MainConvergence.Ask<IGlobalPreloader>().LoadBegin();
            xmlLoader.FetchAsync(
                url,
                parameters,
                (xDocument) =>
                {
                    MainConvergence.Ask<IGlobalPreloader>().LoadEnd();

                    var errorValue = xDocument?.Root?.Attribute("error")?.Value;
                    // Success only when the root's "error" attribute is "0"; a null document or
                    // missing attribute reaches the else branch with a null message.
                    if (errorValue == "0")
                    {
                        MainConvergence.AskAll<IAfterAuctionBidResponder>().ForEach(responder => responder.RespondAfterAuctionBid());
                        MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                        MainConvergence.Ask<IUiManager>().CloseUiInstance(gameObject);
                    }
                    else
                    {
                        MainConvergence.Ask<IMessageDisplay>().ShowMessage(errorValue);
                    }
                },
                (errorMessage) => {
                    MainConvergence.Ask<IGlobalPreloader>().LoadEnd();
                    MainConvergence.Ask<IMessageDisplay>().ShowMessage(errorMessage);
                }
            );
        }

        /// <summary>
        /// Returns the lot owner's id to the AbstractPlayerIdProvider base, not the bidder's.
        /// </summary>
        public override long GetPlayerId()
        {
            return lotModel.OwnerId;
        }
    }
}
