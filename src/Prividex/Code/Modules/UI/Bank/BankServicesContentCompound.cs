/*
 * Runs the bank's services tab. It requests the tab data through BankDataTransceiver and fills the
 * exchange rate, the extended-access offer and the remaining-time views from the returned XML.
 * Button clicks open confirmation windows or a top-up prompt. Purchases and exchanges go back
 * through the transceiver, and a reply whose error attribute is "0" refreshes the player model and
 * reloads the tab, so each successful action redraws the content. While access is active, two
 * tweens run: one drives the remaining seconds and reloads when it completes, and the other keeps
 * rewriting the expiry text. OnDestroy stops both tweens and makes late data replies be ignored.
 */
using System;
using System.Xml.Linq;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.Bank;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Abstractions.UI.YesNoWindow;
using Prividex.Code.Modules.Purchasing.PurchaseUIMediator.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.Bank.SubUis;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank
{
    public class BankServicesContentCompound : MonoBehaviour
    {
        #region SerializeField

        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField] private GameObject contentRoot;

        [SerializeField] private Button exchangeButton;

        [SerializeField] private GameObject exchangeQuoteMoneyBar;

        [SerializeField] private GameObject extendedAccessPurchaseRoot;

        [SerializeField] private TextMeshProUGUI extendedAccessPurchaseTermText;

        [SerializeField] private GameObject extendedAccessPurchasePriceMoneyBar;

        [SerializeField] private Button purchaseExtendedAccessButton;

        [SerializeField] private GameObject extendedAccessProlongationRoot;

        [SerializeField] private TextMeshProUGUI extendedAccessExpiryText;

        [SerializeField] private TextMeshProUGUI extendedAccessProlongationTermText;

        [SerializeField] private Button purchaseExtendedAccessProlongationButton;

        [SerializeField] private Button topUpButton;

        #endregion

        #region Fields

        private BankDataTransceiver dataTransceiver;

        private IUiManager uiManager;

        /// <summary>
        /// The term, price and rate are cached from the last tab data so the click handlers can
        /// pass them to the sub-windows without another request.
        /// </summary>
        private int extendedAccessPurchaseTerm;

        private decimal extendedAccessPrice;

        /// <summary>
        /// These are copies of the inspector texts taken in Start, still holding the %1, %d, %h and
        /// %m placeholders. Each reload substitutes into the template, not into text that was
        /// already filled.
        /// </summary>
        private string originalExtendedAccessPurchaseTermText;

        private string originalExtendedAccessExpiryText;

        private string originalExtendedAccessProlongationTermText;

        private int exchangeQuote;

        private ICurrentPlayerModelProvider currentPlayerModelProvider;

        /// <summary>
        /// Seconds of extended access left. The countdown tween writes it, and
        /// UpdateExtendedAccessTimerText reads it.
        /// </summary>
        private int extendedAccessTimeLeft;

        private ITweener tweener;

        private ITween extendedAccessTimerTween;

        private ITween extendedAccessTimerTextTween;

        private IRawLocalizationDataProvider localization;

        /// <summary>
        /// Set in OnDestroy so that a data reply arriving after the object is gone is ignored.
        /// </summary>
        private bool isDestroyed;

        #endregion

        #region Methods

        // ReSharper disable once UnusedMember.Local
        private void Start()
        {
            // ReSharper disable once PossibleNullReferenceException
            tweener = convergence.Ask<ITweener>();
            // Hidden until the first tab data arrives; HandleTabContentData shows it again.
            contentRoot.SetActive(false);
            uiManager = convergence.Ask<IUiManager>();
            dataTransceiver = convergence.Ask<BankDataTransceiver>();
            currentPlayerModelProvider = convergence.Ask<ICurrentPlayerModelProvider>();
            localization = convergence.Ask<IRawLocalizationDataProvider>();
            exchangeButton.onClick.AddListener(HandleExchangeButtonClick);
            purchaseExtendedAccessButton.onClick.AddListener(HandlePurchaseExtendedAccessButtonClick);
            purchaseExtendedAccessProlongationButton.onClick.AddListener(HandleProlongationButtonClick);
            topUpButton.onClick.AddListener(GoToPayments);
            // The templates are saved before LoadData so they are captured before any reply can
            // substitute values into the texts.
            originalExtendedAccessPurchaseTermText = extendedAccessPurchaseTermText.text;
            originalExtendedAccessExpiryText = extendedAccessExpiryText.text;
            originalExtendedAccessProlongationTermText = extendedAccessProlongationTermText.text;
            LoadData();
        }

        /// <summary>
        /// The payments mediator is looked up at click time, not cached in Start.
        /// </summary>
        private void GoToPayments()
            => convergence.Ask<IPurchaseUIMediator>().GoToPayments();

        private void LoadData()
        {
            dataTransceiver.LoadServicesTabContentData(HandleTabContentData);
        }

        private void HandlePurchaseExtendedAccessButtonClick()
        {
            var playerModel = currentPlayerModelProvider.GetPlayerModel();
            // Only a balance at least equal to the price opens the confirmation. With a price of
            // 50 and 49 premium money, the top-up prompt appears instead; its first button leads
            // to payments and its second has no callback.
            if (playerModel.PremiumMoney >= extendedAccessPrice)
            {
                var window = uiManager.OpenArbitraryUi(Uis.BuyBankExtendedAccess);
                window.GetComponent<BuyBankExtendedAccessWindowCompound>().Setup(
                    extendedAccessPurchaseTerm, extendedAccessPrice, BuyExtendedAccess);
            }
            else
            {
                convergence.Ask<IYesNoWindow>().Show(
                    localization.GetLocalizedString("building.bank_insufficient_crystals_for_extended_access"),
                    localization.GetLocalizedString("buttons.topup"),
                    localization.GetLocalizedString("buttons.close"),
                    GoToPayments, null);
            }
        }

        private void BuyExtendedAccess()
        {
            // The price is sent as an int. The reply goes through Handler first, and then every
            // registered IBankExtendedAccessChangeResponder is told about the change with true.
            dataTransceiver.BuyExtendedAccess((int) extendedAccessPrice, true,
                xDocument =>
                {
                    Handler(xDocument);
                    var responders = convergence.AskAll<IBankExtendedAccessChangeResponder>();
                    responders.ForEach(responder => responder.RespondToBankExtendedAccessChange(true));
                });
        }

        private void Handler(XDocument xDocument)
        {
            // The root's error attribute decides the outcome, and "0" means success. A missing
            // document, root or attribute leaves code null, which is passed to ShowMessage like
            // any other code.
            var code = xDocument?.Root?.Attribute(XName.Get("error"))?.Value;
            if (code == "0")
            {
                // The player model is refreshed before the reload so balances shown elsewhere
                // match the server after the purchase or exchange.
                convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                LoadData();
            }
            else
            {
                convergence.Ask<IMessageDisplay>().ShowMessage(code);
            }
        }

        private void HandleProlongationButtonClick()
        {
            // Opens the same confirmation window as a first purchase, with the same cached term,
            // price and BuyExtendedAccess callback, and without a balance check.
            var window = uiManager.OpenArbitraryUi(Uis.BuyBankExtendedAccess);
            window.GetComponent<BuyBankExtendedAccessWindowCompound>().Setup(
                extendedAccessPurchaseTerm, extendedAccessPrice, BuyExtendedAccess);
        }

        private void HandleExchangeButtonClick()
        {
            var playerModel = currentPlayerModelProvider.GetPlayerModel();
            // An exchange needs a positive premium balance, and the whole current balance becomes
            // the window's maximum.
            if (playerModel.PremiumMoney > 0)
            {
                var window = uiManager.OpenArbitraryUi(Uis.BankExchange);
                window.GetComponent<BankExchangeWindowCompound>().Setup(
                    convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel().PremiumMoney,
                    exchangeQuote,
                    Exchange);
            }
            else
            {
                convergence.Ask<IYesNoWindow>().Show(
                    localization.GetLocalizedString("building.bank_no_crystals_for_exchange"),
                    localization.GetLocalizedString("buttons.topup"),
                    localization.GetLocalizedString("buttons.close"),
                    GoToPayments, null);
            }
        }

        private void Exchange(decimal amountToExchange)
        {
            // The coin amount is the premium amount times the rate, rounded half away from zero:
            // 2.5 at a rate of 3 gives 7.5, which is sent as 8.
            dataTransceiver.Exchange(amountToExchange, (int) Math.Round(amountToExchange * exchangeQuote, MidpointRounding.AwayFromZero), Handler);
        }

        private void HandleTabContentData(XDocument xDocument)
        {
            // Replies that arrive after OnDestroy are skipped, because the serialized views may
            // already be destroyed.
            if (isDestroyed)
            {
                return;
            }

            contentRoot.SetActive(true);
            // A missing element, root or document falls back to "0" for each of these values.
            extendedAccessPurchaseTerm =
                int.Parse(xDocument?.Root?.Element(XName.Get("super_access_timelimit"))?.Value ?? "0");
            extendedAccessPrice =
                decimal.Parse(xDocument?.Root?.Element(XName.Get("super_access_price"))?.Value ?? "0");
            exchangeQuote = int.Parse(xDocument?.Root?.Element(XName.Get("rate"))?.Value ?? "0");
            // The rate goes into the first value slot of the money bar.
            exchangeQuoteMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(exchangeQuote, 0, 0, 0);
            // The old tweens are killed before the time left is overwritten, so a reload never
            // leaves a previous countdown or text refresh running next to the new ones.
            StopTimerTweens();
            extendedAccessTimeLeft =
                int.Parse(xDocument?.Root?.Element(XName.Get("super_access_lefttime"))?.Value ?? "0");

            // No time left means no active access. The purchase offer appears only when both the
            // term and the price are positive; otherwise both sections stay hidden.
            if (extendedAccessTimeLeft <= 0)
            {
                extendedAccessProlongationRoot.SetActive(false);
                if (extendedAccessPurchaseTerm > 0 && extendedAccessPrice > 0)
                {
                    extendedAccessPurchaseRoot.SetActive(true);
                    extendedAccessPurchasePriceMoneyBar.GetComponent<IGeneralMoneyView>().UpdateFromValues(0,
                        extendedAccessPrice, 0, 0);
                    // Substitutes into the saved template: a term of 30 turns "%1" into "30".
                    extendedAccessPurchaseTermText.text =
                        originalExtendedAccessPurchaseTermText.Replace("%1",
                            extendedAccessPurchaseTerm.ToString());
                }
                else
                {
                    extendedAccessPurchaseRoot.SetActive(false);
                }
            }
            else
            {
                extendedAccessPurchaseRoot.SetActive(false);
                extendedAccessProlongationRoot.SetActive(true);
                // ReSharper disable once PossibleNullReferenceException
                extendedAccessTimerTween =
                    tweener.TweenAnythingTo(() => extendedAccessTimeLeft, value => extendedAccessTimeLeft = value, 0,
                        extendedAccessTimeLeft);
                extendedAccessTimerTween.OnComplete(LoadData);
                // This tween works on a constant with an empty setter, so it changes nothing.
                // Looped with -1 and hooked to OnStepComplete, it only serves as a repeating tick
                // that refreshes the expiry text after each step of 3.
                extendedAccessTimerTextTween =
                    // ReSharper disable once PossibleNullReferenceException
                    tweener.TweenAnythingTo(() => 0, value => { }, 0, 3);
                extendedAccessTimerTextTween.SetLoops(-1);
                extendedAccessTimerTextTween.OnStepComplete(UpdateExtendedAccessTimerText);
                // Uses the raw element text rather than the parsed term.
                extendedAccessProlongationTermText.text =
                    originalExtendedAccessProlongationTermText.Replace("%1",
                        xDocument?.Root?.Element(XName.Get("super_access_timelimit"))?.Value);

                // The text is written once now, because the tick fires only after its first step
                // completes.
                UpdateExtendedAccessTimerText();
            }
        }

        /// <summary>
        /// Kills and clears whichever tweens exist. When none are running, as on the first load, it
        /// does nothing.
        /// </summary>
        private void StopTimerTweens()
        {
            if (extendedAccessTimerTween != null)
            {
                extendedAccessTimerTween.Kill();
                extendedAccessTimerTween = null;
            }

            if (extendedAccessTimerTextTween != null)
            {
                extendedAccessTimerTextTween.Kill();
                extendedAccessTimerTextTween = null;
            }
        }

        private void UpdateExtendedAccessTimerText()
        {
            // Only days, hours and minutes are shown, and seconds are dropped: 90061 seconds gives
            // 1 day, 1 hour and 1 minute.
            var timeSpan = TimeSpan.FromSeconds(extendedAccessTimeLeft);
            extendedAccessExpiryText.text = originalExtendedAccessExpiryText
                .Replace("%d", timeSpan.Days.ToString()).Replace("%h", timeSpan.Hours.ToString())
                .Replace("%m", timeSpan.Minutes.ToString());
        }

        private void OnDestroy()
        {
            // The flag is set first so a pending data reply is dropped, and then the tweens stop
            // driving the destroyed text.
            isDestroyed = true;
            StopTimerTweens();
        }

        #endregion
    }
}
