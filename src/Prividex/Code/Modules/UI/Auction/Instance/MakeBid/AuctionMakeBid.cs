/*
 * Drives a bid or buyout dialog for one auction lot, and Setup must run before anything else.
 * Setup stores the auction and lot models, toggles the mode-specific objects, fills in the item
 * and seller text, and seeds the coin or crystal stepper. In bid mode, each stepper change
 * recomputes the tax and the shown bid. In buyout mode, both are computed once from the buyout
 * price. The commit click posts the lot, bid, cached tax and clan-money flag through the XML
 * loader, with the global preloader shown until a callback runs. A root error attribute of "0"
 * notifies every after-bid responder, refreshes the player model and closes the dialog; any other
 * result is shown as a message.
 */
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.UI.Auction.Instance.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance.MakeBid
{
    internal class AuctionMakeBid : AbstractPlayerIdProvider
    {
        /// <summary>
        /// Service lookup used at commit time for the URL provider, XML loader, preloader, message
        /// display, responders, player-model updater and UI manager.
        /// </summary>
        [SerializeField] private AbstractConvergence mainConvergence;
        [SerializeField] private AuctionMakeBidBindings bindings;

        /// <summary>
        /// The seller field's original text, holding the %name and %level placeholders, captured
        /// before Setup overwrites the field.
        /// </summary>
        private string                     sellerTextFieldFormat;
        private AuctionInstanceModel       auctionModel;
        private AuctionLotModel            lotModel;
        /// <summary>
        /// Tax from the last UpdateTax call, sent as expected_tax on commit, so it has to match the
        /// stepper value at click time.
        /// </summary>
        private long                       currentTax;

        protected void Awake()
        {
            // Runs before Setup, so a later Setup call formats from the untouched template rather
            // than from the previous seller's text.
            sellerTextFieldFormat = bindings.SellerNicknameField.text;
        }

        public void Setup(AuctionInstanceModel auctionModel, AuctionLotModel lotModel, bool buyoutMode)
        {
            this.auctionModel = auctionModel;
            this.lotModel     = lotModel;

            // The listener from a previous Setup call is removed first, so calling it twice on one
            // instance still sends the bid once per click.
            bindings.CommitButton.onClick.RemoveListener(HandleCommitButtonClick);
            bindings.CommitButton.onClick.AddListener(HandleCommitButtonClick);

            // All four groups are switched on first, then one group of each pair is switched off,
            // so an object listed in two groups ends active only if neither of its groups was
            // switched off.
            bindings.ActiveIfBidMode     .ForEach(element => element.SetActive(true));
            bindings.ActiveIfBuyoutMode  .ForEach(element => element.SetActive(true));
            bindings.ActiveIfCoinsMode   .ForEach(element => element.SetActive(true));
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

            bindings.Item.Model                  = lotModel.Item;
            bindings.ItemNameField.text          = lotModel.Item.Title;
            bindings.CategoryField.text          = lotModel.Item.ItemType;
            // For example, a template "Seller: %name (%level)" with owner X at level 12 becomes
            // "Seller: X (12)".
            bindings.SellerNicknameField.text    = sellerTextFieldFormat
                                                 .Replace("%name" , lotModel.OwnerNickname)
                                                 .Replace("%level", lotModel.OwnerLevel.ToString());

            if (auctionModel.IsCrystal)
            {
                if (buyoutMode)
                {
                    // Buyout mode shows the fixed buyout price once and attaches no change
                    // handlers, so the displays and the tax stay on this price.
                    bindings.CurrentBidCrystalsDisplay.UpdateFromValues(0, (decimal)lotModel.BuyoutPrice, 0, 0);

                    bindings.CrystalsNumericStepper.SetValuesWithoutNotify
                    (
                        decimal.Zero, int.MaxValue, (int)lotModel.BuyoutPrice, decimal.One
                    );
                }
                else
                {
                    // Bid mode seeds the stepper from the current bid plus the minimum step; for
                    // example, a bid of 100 with a step of 10 gives 110.
                    bindings.CrystalsNumericStepper.SetValuesWithoutNotify
                    (
                        (int)(lotModel.BidPrice + lotModel.MinimumBidStep), int.MaxValue, decimal.Zero, decimal.One
                    );

                    // Both handlers run on each value change, keeping the cached tax and the shown
                    // bid in step with the stepper.
                    bindings.CrystalsNumericStepper.OnValueChangeDecimal += _ => UpdateTax();
                    bindings.CrystalsNumericStepper.OnValueChangeDecimal += _ => UpdateCurrentBidDisplays();

                    // Fills the bid display for the seeded value before any change event arrives.
                    UpdateCurrentBidDisplays();
                }
            }
            else
            {
                if (buyoutMode)
                {
                    bindings.CurrentBidCoinsDisplay.UpdateFromValues(lotModel.BuyoutPrice, decimal.Zero, 0, 0);

                    bindings.CoinsMultiStepper.SetValuesWithoutNotify(0, long.MaxValue, lotModel.BuyoutPrice);
                }
                else
                {
                    bindings.CoinsMultiStepper.SetValuesWithoutNotify
                    (
                        lotModel.BidPrice + lotModel.MinimumBidStep, long.MaxValue, 0
                    );

                    bindings.CoinsMultiStepper.OnValueChange += _ => UpdateTax();
                    bindings.CoinsMultiStepper.OnValueChange += _ => UpdateCurrentBidDisplays();

                    UpdateCurrentBidDisplays();
                }
            }

            // Runs in both modes after the stepper is seeded, so currentTax is set even if the
            // player never touches the value.
            UpdateTax();
        }

        private void UpdateCurrentBidDisplays()
        {
            // Crystal amounts go in the display's second argument and coin amounts in the first,
            // with the remaining arguments zero.
            if (auctionModel.IsCrystal)
            {
                bindings.CurrentBidCrystalsDisplay.UpdateFromValues
                (
                    0, (decimal)bindings.CrystalsNumericStepper.GetCurrentValue(), 0, 0
                );
            }
            else
            {
                bindings.CurrentBidCoinsDisplay.UpdateFromValues
                (
                    bindings.CoinsMultiStepper.GetCurrentValue(), decimal.Zero, 0, 0
                );
            }
        }

        private void UpdateTax()
        {
            // Reads only the stepper that matches the auction's currency.
            long currentValue = auctionModel.IsCrystal
                ? bindings.CrystalsNumericStepper.GetCurrentValue()
                : bindings.CoinsMultiStepper    .GetCurrentValue();

            var baseTax    = auctionModel.BuyTaxBase;
            var taxPercent = auctionModel.BuyTaxPercent;
            var discount   = auctionModel.TaxDiscountPercent;

            // The tax is the base plus the percent times the bid. Without clan money, the discount
            // fraction is then taken off, and the result is rounded up. For example, a base of 5,
            // a percent of 0.05 and a bid of 110 give 10.5; a discount of 0.2 makes that 8.4,
            // stored as 9, while with clan money it is stored as 11.
            var calculatedTax = (decimal)baseTax + taxPercent * currentValue;

            if (!auctionModel.UseClanMoney)
            {
                calculatedTax *= decimal.One - discount;
            }

            currentTax = (long)decimal.Ceiling(calculatedTax);

            if (auctionModel.IsCrystal)
            {
                bindings.TaxCrystalsDisplay.UpdateFromValues(0, (decimal)currentTax, 0, 0);
            }
            else
            {
                bindings.TaxCoinsDisplay.UpdateFromValues(currentTax, decimal.Zero, 0, 0);
            }
        }

        private void HandleCommitButtonClick()
        {
            var url = mainConvergence.Ask<AuctionInstancePathsProvider>().BidUrl;

            // bid_price comes from the active stepper and expected_tax from the cached currentTax;
            // buyByClan is sent as "1" or "0".
            var requestArgs = new Dictionary<string, string>
            {
                {"lot_id"      , lotModel.LotId},
                {"bid_price"   , auctionModel.IsCrystal
                    ? bindings.CrystalsNumericStepper.GetCurrentValue().ToString()
                    : bindings.CoinsMultiStepper    .GetCurrentValue().ToString()},
                {"expected_tax", currentTax.ToString()},
                {"buyByClan"   , auctionModel.UseClanMoney ? "1" : "0"},
            };

            var xmlLoader = mainConvergence.Ask<IXmlLoader>();

            // The loader's success and failure callbacks each call LoadEnd, so the preloader is
            // dismissed whichever one runs.
            mainConvergence.Ask<IGlobalPreloader>().LoadBegin();

            xmlLoader.FetchAsync
            (
                url, requestArgs,

                xDocument =>
                {
                    mainConvergence.Ask<IGlobalPreloader>().LoadEnd();

                    // A missing document, root or error attribute leaves errorValue null, which
                    // goes to the message branch.
                    var errorValue = xDocument?
                        .Root?
                        .Attribute("error")?
                        .Value;

                    if (errorValue == "0")
                    {
                        // On success, the responders are notified first, then the player model is
                        // refreshed, and then this dialog is closed through the UI manager.
                        mainConvergence.AskAll<IAfterAuctionBidResponder>()
                            .ForEach(responder => responder.RespondOnAfterAuctionBid());

                        mainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();

                        mainConvergence.Ask<IUiManager>().CloseUiInstance(gameObject);
                    }
                    else
                    {
                        mainConvergence.Ask<IMessageDisplay>().ShowMessage(errorValue);
                    }
                },

                errorMessage =>
                {
                    // A transport failure ends the preloader the same way and shows the loader's
                    // own message.
                    mainConvergence.Ask<IGlobalPreloader>().LoadEnd();

                    mainConvergence.Ask<IMessageDisplay>().ShowMessage(errorMessage);
                }
            );
        }

        /// <summary>
        /// Returns the seller's id, so it depends on Setup having stored the lot model.
        /// </summary>
        public override long GetPlayerId()
        {
            return lotModel.OwnerId;
        }
    }

    /// <summary>
    /// Inspector references for the dialog, whose accessors return a fresh copy or a fresh
    /// component lookup on each read.
    /// </summary>
    internal class AuctionMakeBidBindings : MonoBehaviour
    {
        [SerializeField] private List<GameObject> activeIfBuyoutMode;
        [SerializeField] private List<GameObject> activeIfBidMode;
        [SerializeField] private List<GameObject> activeIfCoinsMode;
        [SerializeField] private List<GameObject> activeIfCrystalsMode;

        [SerializeField] private GameObject    item;
        [SerializeField] private TextMeshProUGUI itemNameField;
        [SerializeField] private TextMeshProUGUI categoryField;
        [SerializeField] private TextMeshProUGUI sellerNicknameField;

        [SerializeField] private GameObject currentBidCoinsDisplay;
        [SerializeField] private GameObject taxCoinsDisplay;

        [SerializeField] private GameObject currentBidCrystalsDisplay;
        [SerializeField] private GameObject taxCrystalsDisplay;

        [SerializeField] private Common.UI.CoinsMultiStepper coinsMultiStepper;
        [SerializeField] private Common.UI.NumericStepper crystalsNumericStepper;

        [SerializeField] private Button commitButton;

        /// <summary>
        /// ToList returns a copy on each read, so the ForEach calls in Setup walk a snapshot and
        /// never change the serialized lists.
        /// </summary>
        internal List<GameObject> ActiveIfBuyoutMode    => activeIfBuyoutMode   .ToList();
        internal List<GameObject> ActiveIfBidMode       => activeIfBidMode      .ToList();
        internal List<GameObject> ActiveIfCoinsMode     => activeIfCoinsMode    .ToList();
        internal List<GameObject> ActiveIfCrystalsMode  => activeIfCrystalsMode .ToList();

        /// <summary>
        /// GetComponent runs on every access, and the referenced objects need IItem or
        /// IGeneralMoneyView components for these to return non-null.
        /// </summary>
        internal IItem            Item                  => item.GetComponent<IItem>();
        internal TextMeshProUGUI  ItemNameField         => itemNameField;
        internal TextMeshProUGUI  CategoryField         => categoryField;
        internal TextMeshProUGUI  SellerNicknameField   => sellerNicknameField;

        internal IGeneralMoneyView CurrentBidCoinsDisplay   => currentBidCoinsDisplay  .GetComponent<IGeneralMoneyView>();
        internal IGeneralMoneyView CurrentBidCrystalsDisplay=> currentBidCrystalsDisplay.GetComponent<IGeneralMoneyView>();
        internal IGeneralMoneyView TaxCoinsDisplay          => taxCoinsDisplay         .GetComponent<IGeneralMoneyView>();
        internal IGeneralMoneyView TaxCrystalsDisplay       => taxCrystalsDisplay      .GetComponent<IGeneralMoneyView>();

        internal Common.UI.CoinsMultiStepper CoinsMultiStepper   => coinsMultiStepper;
        internal Common.UI.NumericStepper CrystalsNumericStepper => crystalsNumericStepper;

        internal Button           CommitButton          => commitButton;
    }
}
