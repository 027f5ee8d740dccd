/*
 * Confirmation window for exchanging premium money into coins. Setup sets the stepper range and
 * the rate, and each stepper change redraws both money views with the chosen amount and its coin
 * value. The yes button passes the chosen amount to the callback and then closes the window. Setup
 * must run before a yes click, because the callback is only stored there.
 */
using System;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank.SubUis
{
    public class BankExchangeWindowCompound : MonoBehaviour
    {
        #region SerializeField

        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField] private GameObject premiumMoneyView;

        [SerializeField] private GameObject coinsMoneyView;

        [SerializeField] private NumericStepper numericStepper;

        [SerializeField] private Button yesButton;

        [SerializeField] private Button noButton;

        #endregion

        private ExchangeConfirmHandler confirmHandler;

        private decimal factor;

        #region Methods

        // ReSharper disable once UnusedMember.Local
        private void Awake()
        {
            // Redraws on every stepper change so the coin preview follows the selected amount.
            numericStepper.OnValueChangeDecimal +=
                _ => UpdateMoney();
        }

        private void UpdateMoney()
        {
            var currentValue = numericStepper.CurrentValue;
            premiumMoneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(0, currentValue, 0, 0);
            // The coins shown are the amount times the factor, rounded half away from zero as in
            // the exchange request: 0.05 at a factor of 30 is 1.5, shown as 2.
            coinsMoneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(
                (long) Math.Round(currentValue * factor, MidpointRounding.AwayFromZero), 0, 0, 0);
        }

        // ReSharper disable once UnusedMember.Local
        private void Start()
        {
            // ReSharper disable once PossibleNullReferenceException
            var uiManager = convergence.Ask<IUiManager>();
            yesButton.onClick.AddListener(() =>
            {
                // The handler runs before the window closes.
                confirmHandler.Invoke(numericStepper.CurrentValue);
                uiManager.CloseUiInstance(gameObject);
            });
            noButton.onClick.AddListener(() => uiManager.CloseUiInstance(gameObject));
        }

        internal delegate void ExchangeConfirmHandler(decimal amountToExchange);

        internal void Setup(decimal maximumPremiumMoney, decimal factor, ExchangeConfirmHandler confirmHandler)
        {
            this.factor = factor;
            this.confirmHandler = confirmHandler;
            // Note: it seems there need to be at least two movement options, so the step also can be the minimum
            numericStepper.SetValuesWithoutNotify(0.01m, maximumPremiumMoney, 0.01m, 0.01m);
            // SetValuesWithoutNotify raises no change event, so the views are drawn here
            // explicitly.
            UpdateMoney();
        }

        #endregion
    }
}
