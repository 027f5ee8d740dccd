/*
 * Shows one exchange sell offer for a lot and submits it to the server. Setup needs Awake to have
 * cached the buyer label template first. It fills the labels from the lot, configures the quantity
 * stepper and hooks the stepper to UpdateMoney, which recomputes the deal sum and tax into fields.
 * The commit handler posts those cached values with the current quantity and holds the global
 * preloader until either callback fires. On success it notifies every sell responder, refreshes
 * the player model and closes this UI instance.
 */
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.AuctionHouse;

using Prividex.Code.Modules.UI.AuctionHouse.UnifiedContent.Lot;
using Prividex.Code.Modules.UI.Management.Abstractions;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.AuctionHouse.BirjaSellInstance
{
    internal class BirjaSell : AbstractPlayerIdProvider
    {
        [SerializeField] private BirjaSellBindings bindings;

        /// <summary>
        /// Template text of the buyer label with "%name%" and "%level%" placeholders, taken from
        /// the label before Setup overwrites it.
        /// </summary>
        private string buyerTextFieldFormat;
        private AuctionInstanceModel auctionModel;
        private AuctionLotModel lotModel;

        /// <summary>
        /// Both are set only by UpdateMoney, so the commit request sends exactly the sum and tax
        /// last shown on screen.
        /// </summary>
        private long currentTax;
        private long dealSum;


        protected void Awake()
        {
            // Setup replaces this text, so the template is read here once; Setup must run after
            // Awake.
            buyerTextFieldFormat = bindings.BuyerNicknameField.text;
        }

        public void Setup(AuctionInstanceModel auctionModel, AuctionLotModel lotModel)
        {
            this.auctionModel = auctionModel;
            this.lotModel = lotModel;

            // Quantity interactivity
            if (lotModel.IsFillOrKill)
            {
                // Fill-or-kill lots sell in one fixed quantity, so the bound event removes the
                // stepper's interactivity.
                bindings.OnRemoveQuantityInteractivity?.Invoke();
            }
            else
            {
                bindings.OnSetQuantityInteractivity?.Invoke();
            }

            // Commit button
            bindings.CommitButton.onClick.AddListener(HandleCommitButtonClick);

            // Other fields
            bindings.Item.Model = lotModel.Item;
            bool isAnonymous = lotModel.IsAnonymous;
            bindings.BuyerRoot.SetActive(!isAnonymous);
            bindings.AnonymousBuyerRoot.SetActive(isAnonymous);
            bindings.ItemNameField.text = lotModel.Item.Title;
            bindings.CategoryField.text = lotModel.Item.ItemType;
            // Anonymous lots hide the buyer block and clear the nickname; otherwise both
            // placeholders are replaced with the owner's nickname and level.
            bindings.BuyerNicknameField.text = isAnonymous ? null : buyerTextFieldFormat
                .Replace("%name%", lotModel.OwnerNickname)
                .Replace("%level%", lotModel.OwnerLevel.ToString());

            // Inputs
            var minBirjaLimit = Math.Min(lotModel.BirjaInStock, lotModel.BirjaDemand);
            // Quantity can't exceed the smaller of stock and demand, e.g. stock 5 and demand 3
            // gives 3. Fill-or-kill pins min, max and start to that limit, while other lots allow
            // 1 up to it and start at the limit.
            bindings.QtyNumericStepper.SetValuesWithoutNotify(
                minValue: lotModel.IsFillOrKill ? minBirjaLimit : 1,
                maxValue: minBirjaLimit,
                currentValue: minBirjaLimit,
                step: 1
            );
            // Every stepper change recomputes money, and the direct call fills the displays for
            // the starting value.
            bindings.QtyNumericStepper.OnValueChange += _ => UpdateMoney();
            UpdateMoney();
        }

        private void UpdateMoney()
        {
            // The deal sum is quantity times unit price, e.g. 3 pieces at 200 give 600.
            dealSum = bindings.QtyNumericStepper.GetCurrentValue() * lotModel.BirjaPricePerPiece;
            bindings.MoneyCoinsDisplay.UpdateFromValues(
                coins: dealSum,
                crystals: 0L,
                chests: 0L,
                eliteChests: 0L
            );

            var taxBase = auctionModel.BirjaSellTaxBase;
            var percent = auctionModel.BirjaSellTaxPercent;
            var taxDiscount = auctionModel.BirjaTaxDiscountPercent;

            // Base fee plus percent of the sum, reduced by the discount, with rates as fractions:
            // base 10, percent 0.05 and discount 0.2 on a 1000 sum give (10 + 50) * 0.8 = 48.
            var taxDecimal = (taxBase + percent * dealSum) * (1 - taxDiscount);

            // Rounds up, so any fraction adds a whole coin: a 1001 sum gives 48.04 and a tax of
            // 49.
            currentTax = (long)Math.Ceiling(taxDecimal);
            bindings.TaxCoinsDisplay.UpdateFromValues(
                coins: currentTax,
                crystals: 0L,
                chests: 0L,
                eliteChests: 0L
            );
        }

        private void HandleCommitButtonClick()
        {
            var url = MainConvergence.Ask<AuctionInstancePathsProvider>().BirjaSellUrl;
            var parameters = new Dictionary<string, string>();
            parameters.Add("lot_id", lotModel.LotId);
            parameters.Add("burse_sell_price", dealSum.ToString());
            parameters.Add("expected_tax", currentTax.ToString());
            // The count is read again from the stepper at click time, while sum and tax come from
            // the values cached by UpdateMoney.
            parameters.Add("count", bindings.QtyNumericStepper.GetCurrentValue().ToString());

            var xmlLoader = MainConvergence.Ask<IXmlLoader>();
            // LoadBegin is matched by a LoadEnd in both the success and the failure callback.
            MainConvergence.Ask<IGlobalPreloader>().LoadBegin();
            xmlLoader.FetchAsync(
                url,
                parameters,
                (xDocument) =>
                {
                    MainConvergence.Ask<IGlobalPreloader>().LoadEnd();

                    var errorValue = xDocument?.Root?.Attribute("error")?.Value;
                    // Only an "error" attribute of "0" on the root counts as success; a missing
                    // document or attribute yields null and goes to the message branch as is.
                    if (errorValue == "0")
                    {
                        MainConvergence.AskAll<IAfterBirjaSellResponder>().ForEach(responder => responder.RespondAfterBirjaSell());
                        MainConvergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                        MainConvergence.Ask<IUiManager>().CloseUiInstance(gameObject);
                    }
                    else
                    {
                        // The error attribute's text is shown directly as the message.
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
        /// Reports the lot owner's id to the AbstractPlayerIdProvider base, not the viewing
        /// player's.
        /// </summary>
        public override long GetPlayerId()
        {
            return lotModel.OwnerId;
        }
    }
}
