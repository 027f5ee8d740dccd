/*
 * Runs the money tab of the town hall coffers. Start resolves the localization, message-display
 * and window-starter services and the sibling data-provider and bindings components, then paints
 * balances, debts, fees and buttons from Model. SetNewModel swaps in a new model and repaints. A
 * deposit reads the four steppers, sends one request per non-zero currency through the data
 * provider, and raises OnUpdateModelEvent as responses come back, so a listener can supply a fresh
 * model. For a chief, the set-fee button stays disabled during a cooldown that UpdateView and the
 * countdown coroutine track through the shared timeLeft field.
 */
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using System;
using System.Collections;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common.Abstractions.UI.Hints;

namespace ZenbeRix.TownHall.Scripts.TownHallCoffers.TownHallCofferMoneyTab
{
    /// <summary>
    /// Start fetches the data provider and bindings with GetComponent, so both must sit on the same
    /// GameObject as this component.
    /// </summary>
    public class TownHallCoffersMoneyCompound : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Needs to be assigned before Start runs, because Start paints straight from it through
        /// UpdateView.
        /// </summary>
        public TownHallInfoModel Model { get; set; }
        private IRawLocalizationDataProvider localizations;

        /// <summary>
        /// Raised after deposit responses arrive and when the set-fee window calls back; invoked
        /// as-is with no null check.
        /// </summary>
        public event Action OnUpdateModelEvent;
        public event Action OnAddMoneyToClanBalance;
        public event Action OnPayersClick;
        public event Action OnDebtorsClick;
        public event Action OnSetFeeClick;

        private TownHallCoffersMoneyDataProvider dataProvider;
        private TownHallCoffersMoneyBindings bindings;
        private IMessageDisplay messageDisplay;
        private TownHallCoffersExtraWindowsStarter coffersWindowsStarter;
        /// <summary>
        /// Seconds left before fees may change again; UpdateView sets it and SetFeeButtonTimer
        /// counts it down.
        /// </summary>
        private long timeLeft;
        /// <summary>
        /// Kept so that a repaint can stop the running countdown before starting a new one;
        /// otherwise two coroutines would both decrement timeLeft.
        /// </summary>
        private Coroutine feeTimerRoutine;
        
        /// <summary>
        /// Services and components are resolved here, before UpdateView, because UpdateView uses
        /// localizations and bindings on every line.
        /// </summary>
        private void Start()
        {
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            dataProvider = GetComponent<TownHallCoffersMoneyDataProvider>();
            bindings = GetComponent<TownHallCoffersMoneyBindings>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();
            coffersWindowsStarter = Convergence.Ask<TownHallCoffersExtraWindowsStarter>();
            UpdateView();
            // Forces unit scale after the first paint.
            gameObject.GetComponent<RectTransform>().localScale = new Vector3(1,1,1);
        }

        /// <summary>
        /// Calling this repeatedly does not stack dropdown items or click handlers, because
        /// UpdateView clears both before adding them again.
        /// </summary>
        public void SetNewModel(TownHallInfoModel model)
        {
            Model = model;
            UpdateView();
        }

        /// <summary>
        /// Обновление данных после внесения денег
        /// </summary>
        private void UpdateView()
        {
            bindings.ClanWalletLabel.text = localizations.GetLocalizedString("herald.coffers_clan_cash");
            bindings.ClanWalletGoldMoneyLabel.text = localizations.GetLocalizedString("herald.coffers_gold_in_coffer");
            // The first value is gold and the second is crystals; each wallet view gets one
            // currency and a zero for the other.
            bindings.ClanWalletGoldMoney.GetComponent<IGeneralMoneyView>().UpdateFromValues(Model.ClanMoney,0M);
            bindings.ClanWalletCrystalMoneyLabel.text = localizations.GetLocalizedString("herald.coffers_crystal_in_coffer");
            // Crystal amounts are stored in hundredths. The cast to decimal comes before the
            // division, so 1250 shows as 12.50 instead of being truncated to 12.
            bindings.ClanWalletCrystalMoney.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, (decimal)Model.ClanMoneyReal/100);

            bindings.UserWalletLabel.text = localizations.GetLocalizedString("herald.coffers_your_cash");
            bindings.UserWalletGoldMoney.GetComponent<IGeneralMoneyView>().UpdateFromValues(Model.UserMoney,0M);
            bindings.UserWalletCrystalMoney.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, (decimal)Model.UserMoneyReal/100);

            bindings.AddToBalanceLabel.text = localizations.GetLocalizedString("herald.coffers_bring_to_coffer");
            // Cleared first so that each repaint leaves exactly two options; index 0 or 1 is later
            // sent as clanMoneyType 1 or 2.
            bindings.AddToBalanceDropdown.ClearItems();
            bindings.AddToBalanceDropdown.AddItem(localizations.GetLocalizedString("herald.coffers_bring_to_coffer_1"));
            bindings.AddToBalanceDropdown.AddItem(localizations.GetLocalizedString("herald.coffers_bring_to_coffer_2"));
            // All steppers are reset on every repaint, so an amount typed but not yet confirmed is
            // lost when a new model arrives.
            bindings.GoldNumericStepper.SetValues(0, 9999, 0, 1);
            bindings.SilverNumericStepper.SetValues(0, 99, 0, 1);
            bindings.CopperNumericStepper.SetValues(0, 99, 0, 1);
            bindings.CrystalNumericStepper.SetValues(0, 9999, 0, 1);
            
            // Old listeners are removed so that repeated repaints do not make a single click send
            // the deposit several times.
            bindings.AddToBalanceButton.onClick.RemoveAllListeners();
            bindings.AddToBalanceButton.onClick.AddListener(HandleAddMoneyToClanBalance);
            bindings.AddToBalanceButtonText.text = localizations.GetLocalizedString("herald.coffers_confirm_button");
            
            bindings.UserBalanceLabel.text = localizations.GetLocalizedString("herald.coffers_your_dept");
            // A positive debt shows a red minus and the debt amount. Otherwise a green plus is
            // shown with the prepayment amount, so a zero debt falls into the plus branch. Gv, Sv
            // and Cv take the same tint as the sign.
            if (Model.MoneyDebt > 0)
            {
                bindings.UserGoldMoneyLabel.text = "-";
                bindings.UserGoldMoneyLabel.color = new Color32(202, 13, 13, 255);
                bindings.Gv.color = new Color32(202, 13, 13, 255);
                bindings.Sv.color = new Color32(202, 13, 13, 255);
                bindings.Cv.color = new Color32(202, 13, 13, 255);
                bindings.UserGoldMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(Model.MoneyDebt, 0M);
            }
            else
            {
                bindings.UserGoldMoneyLabel.text = "+";
                bindings.UserGoldMoneyLabel.color = new Color32(25, 133, 1, 255);
                bindings.Gv.color = new Color32(25, 133, 1, 255);
                bindings.Sv.color = new Color32(25, 133, 1, 255);
                bindings.Cv.color = new Color32(25, 133, 1, 255);
                bindings.UserGoldMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(Model.MoneyDebtPrepayment, 0M);
            }
            // This is the same sign-and-colour rule for the crystal currency, with the amount
            // divided by 100 as in the wallet rows.
            if (Model.MoneyRealDebt > 0)
            {
                bindings.UserCrystalMoneyLabel.text = "-";
                bindings.UserCrystalMoneyLabel.color = new Color32(202, 13, 13, 255);
                bindings.Rv.color = new Color32(202, 13, 13, 255);
                bindings.UserCrystalMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, (decimal)Model.MoneyRealDebt/100);
            }
            else
            {
                bindings.UserCrystalMoneyLabel.text = "+";
                bindings.UserCrystalMoneyLabel.color = new Color32(25, 133, 1, 255);
                bindings.Rv.color = new Color32(25, 133, 1, 255);
                bindings.UserCrystalMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, (decimal)Model.MoneyRealDebtPrepayment/100);
            }

            // Both labels are reassigned here on every repaint, so the "not set" suffix appended
            // below never piles up.
            bindings.EntryFeeLabel.text = localizations.GetLocalizedString("herald.coffers_entrance_fee");
            bindings.MonthlyFeeLabel.text = localizations.GetLocalizedString("herald.coffers_monthly_fee") + " ";
            // All four fee containers are hidden first, and each is shown again only when its
            // amount is positive, so a fee from a previous model cannot linger.
            bindings.EntryFeeCrystalMoneyContainer.gameObject.SetActive(false);
            bindings.EntryFeeGoldMoneyContainer.gameObject.SetActive(false);
            bindings.MonthlyFeeCrystalMoneyContainer.gameObject.SetActive(false);
            bindings.MonthlyFeeGoldMoneyContainer.gameObject.SetActive(false);
            if (Model.ClanEntranceMoneyRealFee > 0)
            {
                bindings.EntryFeeCrystalMoneyContainer.gameObject.SetActive(true);
                bindings.EntryFeeCrystalMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, (decimal)Model.ClanEntranceMoneyRealFee/100);
            }
            if (Model.ClanEntranceMoneyFee > 0)
            {
                bindings.EntryFeeGoldMoneyContainer.gameObject.SetActive(true);
                bindings.EntryFeeGoldMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(Model.ClanEntranceMoneyFee ,0M);
            }
            // The suffix is added only when both currencies of that fee are zero.
            if (Model.ClanEntranceMoneyRealFee == 0 && Model.ClanEntranceMoneyFee == 0)
            {
                bindings.EntryFeeLabel.text += "        " + localizations.GetLocalizedString("herald.coffers_fee_not_set");
            }
            if (Model.ClanMonthlyMoneyRealFee > 0)
            {
                bindings.MonthlyFeeCrystalMoneyContainer.gameObject.SetActive(true);
                bindings.MonthlyFeeCrystalMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, (decimal)Model.ClanMonthlyMoneyRealFee/100);
            }
            if (Model.ClanMonthlyMoneyFee > 0)
            {
                bindings.MonthlyFeeGoldMoneyContainer.gameObject.SetActive(true);
                bindings.MonthlyFeeGoldMoneyContainer.GetComponent<IGeneralMoneyView>().UpdateFromValues(Model.ClanMonthlyMoneyFee,0M);
            }
            if (Model.ClanMonthlyMoneyRealFee == 0 && Model.ClanMonthlyMoneyFee == 0)
            {
                bindings.MonthlyFeeLabel.text += "        " + localizations.GetLocalizedString("herald.coffers_fee_not_set");
            }

            // The entry label is fitted to its text, and the monthly label takes the wider of the
            // two widths so the amounts after them line up. For example, entry 180 and monthly 150
            // give the monthly label 180.
            bindings.EntryFeeLabel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, bindings.EntryFeeLabel.preferredWidth);
            var width = bindings.EntryFeeLabel.preferredWidth > bindings.MonthlyFeeLabel.preferredWidth ? bindings.EntryFeeLabel.preferredWidth : bindings.MonthlyFeeLabel.preferredWidth;
            bindings.MonthlyFeeLabel.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

            // The three action buttons are rewired and given their normal tooltips; the branch
            // below may override this.
            bindings.PayersButton.onClick.RemoveAllListeners();
            bindings.PayersButton.onClick.AddListener(OnPayersClickHandler);
            bindings.PayersButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_payers_tooltip");
            bindings.PayersButtonText.text = localizations.GetLocalizedString("herald.coffers_payers_button");
            bindings.DebtorsButton.onClick.RemoveAllListeners();
            bindings.DebtorsButton.onClick.AddListener(OnDebtorsClickHandler);
            bindings.DebtorsButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_debtors_tooltip");
            bindings.DebtorsButtonText.text = localizations.GetLocalizedString("herald.coffers_debtors_button");
            bindings.SetFeeButton.onClick.RemoveAllListeners();
            bindings.SetFeeButton.onClick.AddListener(OnSetFeeClickHandler);
            bindings.SetFeeButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_set_fee_tooltip");
            bindings.SetFeeButtonText.text = localizations.GetLocalizedString("herald.coffers_set_fee_button");
            // A non-chief gets the not-admin hint on all three buttons, and each button is dimmed
            // to half alpha and made non-interactable. The chief branch does not undo this.
            if (!Model.PlayerIsChief())
            {
                bindings.PayersButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_not_admin");
                bindings.PayersButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                bindings.PayersButton.GetComponent<CanvasGroup>().interactable = false;
                bindings.DebtorsButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_not_admin");
                bindings.DebtorsButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                bindings.DebtorsButton.GetComponent<CanvasGroup>().interactable = false;
                bindings.SetFeeButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_not_admin");
                bindings.SetFeeButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                bindings.SetFeeButton.GetComponent<CanvasGroup>().interactable = false;
            }
            else
            {
                // The cooldown ends at lastChange + delay, in Unix seconds. For example,
                // lastChange 1000, delay 3600 and now 2000 give timeLeft 2600.
                long lastChange = Model.ClanLastFeesChanges;
                long delay = Model.ClanFeesChangesDelay;
                long now = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
                timeLeft = (lastChange + delay) - now;
                // Only a positive remainder disables the set-fee button; otherwise the button
                // keeps its state from above.
                if (timeLeft > 0)
                {

                    // Days, hours and minutes appear only when they are non-zero, and seconds
                    // always appear. For example, 2600 s gives the prefix, then 43 minutes and 20
                    // seconds.
                    TimeSpan timespan = TimeSpan.FromSeconds(timeLeft);
                    string timeString = localizations.GetLocalizedString("herald.coffers_set_fee_time_left") + " ";
                    if (timespan.Days > 0)
                        timeString = timeString + timespan.Days.ToString() + localizations.GetLocalizedString("formManager.time_day") + " ";
                    if (timespan.Hours > 0)
                        timeString = timeString + timespan.Hours.ToString() + localizations.GetLocalizedString("formManager.time_hour") + " ";
                    if (timespan.Minutes > 0)
                        timeString = timeString + timespan.Minutes.ToString() + localizations.GetLocalizedString("formManager.time_minute") + " ";
                    timeString += timespan.Seconds.ToString() + localizations.GetLocalizedString("formManager.time_second");
                    
                    bindings.SetFeeButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = timeString;
                    bindings.SetFeeButton.GetComponent<CanvasGroup>().alpha = 0.5f;
                    bindings.SetFeeButton.GetComponent<CanvasGroup>().interactable = false;
                    // Any earlier countdown is stopped so that only one coroutine updates timeLeft
                    // and the hint.
                    if (feeTimerRoutine != null)
                        StopCoroutine(feeTimerRoutine);
                    feeTimerRoutine = StartCoroutine(SetFeeButtonTimer());
                }
            }
        }

        /// <summary>
        /// Waits one second, decrements timeLeft and rewrites the hint, using the same format as
        /// UpdateView. WaitForSeconds uses scaled game time, so the count can drift from the wall
        /// clock.
        /// </summary>
        IEnumerator SetFeeButtonTimer()
        {
            while (timeLeft > 0)
            {
                yield return new WaitForSeconds(1);
                timeLeft -= 1;
                TimeSpan timespan = TimeSpan.FromSeconds(timeLeft);
                var timeString = localizations.GetLocalizedString("herald.coffers_set_fee_time_left") + " ";
                if (timespan.Days > 0)
                    timeString = timeString + timespan.Days.ToString() + localizations.GetLocalizedString("formManager.time_day") + " ";
                if (timespan.Hours > 0)
                    timeString = timeString + timespan.Hours.ToString() + localizations.GetLocalizedString("formManager.time_hour") + " ";
                if (timespan.Minutes > 0)
                    timeString = timeString + timespan.Minutes.ToString() + localizations.GetLocalizedString("formManager.time_minute") + " ";
                timeString += timespan.Seconds.ToString() + localizations.GetLocalizedString("formManager.time_second");
                bindings.SetFeeButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = timeString;
            }

            // When the count reaches zero, the normal tooltip, full opacity and interactivity are
            // restored.
            if (timeLeft <= 0)
            {
                bindings.SetFeeButton.GetComponent<ISimpleHintInvoker>().GetModel().Text = localizations.GetLocalizedString("herald.coffers_set_fee_tooltip");
                bindings.SetFeeButton.GetComponent<CanvasGroup>().alpha = 1;
                bindings.SetFeeButton.GetComponent<CanvasGroup>().interactable = true;
            }
        }

        /// <summary>
        /// Внесение клановой суммы в казну, после этого происходит обновление данных с помощью обработчика UpdateModelEvent
        /// </summary>
        private void HandleAddMoneyToClanBalance()
        {
            // These locals are captured by both response callbacks. addCounter counts requests
            // sent, addedSuccessful counts responses received, and errorShowing ensures only one
            // error message is shown.
            int addedSuccessful = 0;
            int addCounter = 0;
            bool errorShowing = false;
            
            // Gold, silver and copper are packed at 100 per tier. For example, 3 gold, 25 silver
            // and 7 copper give 30000 + 2500 + 7 = 32507.
            int gold = bindings.GoldNumericStepper.GetCurrentValue() * 10000 + bindings.SilverNumericStepper.GetCurrentValue() * 100 + bindings.CopperNumericStepper.GetCurrentValue();
            // Crystals are sent in hundredths, matching the division by 100 used for display.
            int crystal = bindings.CrystalNumericStepper.GetCurrentValue() * 100;
            // The steppers are reset right after being read, so a second click does not resend the
            // same amounts.
            bindings.GoldNumericStepper.SetValues(0, 9999, 0, 1);
            bindings.SilverNumericStepper.SetValues(0, 99, 0, 1);
            bindings.CopperNumericStepper.SetValues(0, 99, 0, 1);
            bindings.CrystalNumericStepper.SetValues(0, 9999, 0, 1);
            // Each non-zero currency sends its own request, and nothing is sent when both are
            // zero.
            if (gold > 0)
            {
                addCounter++;
                // The dropdown index is shifted by one, so the first option becomes clanMoneyType
                // 1.
                dataProvider.AddMoneyToClanCoffer(false, bindings.AddToBalanceDropdown.GetCurrentValue() + 1, gold,data =>
                {
                    addedSuccessful++;
                    // An error attribute of "0" means success. The first failing response shows
                    // its error. Any later response that reaches this check with both counts equal
                    // raises OnUpdateModelEvent, even if an earlier one failed.
                    if (data.Attribute("error").Value != "0" && !errorShowing)
                    {
                        errorShowing = true;
                        messageDisplay.ShowMessage(data.Attribute("error").Value);
                    }
                    else if (addCounter == addedSuccessful)
                        OnUpdateModelEvent();
                });
            }
            if (crystal > 0)
            {
                addCounter++;
                dataProvider.AddMoneyToClanCoffer(true, bindings.AddToBalanceDropdown.GetCurrentValue() +1, crystal, data =>
                {
                    addedSuccessful++;
                    if (data.Attribute("error").Value != "0" && !errorShowing)
                    {
                        errorShowing = true;
                        messageDisplay.ShowMessage(data.Attribute("error").Value);
                    }
                    else if (addCounter == addedSuccessful)
                        OnUpdateModelEvent();
                });
            }
        }

        /// <summary>
        /// The three handlers below pass the current Model to the window starter.
        /// </summary>
        private void OnPayersClickHandler()
        {
            coffersWindowsStarter.ShowPayersWindow(Model);
        }

        private void OnDebtorsClickHandler()
        {
            coffersWindowsStarter.ShowDebtorsWindow(Model);
        }
        private void OnSetFeeClickHandler()
        {
           // The set-fee window gets a callback that raises OnUpdateModelEvent, so a saved fee
           // triggers a model refresh.
           coffersWindowsStarter.ShowSetFeeWindow(Model,()=>OnUpdateModelEvent());
        }
    }
}
