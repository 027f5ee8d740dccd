/*
 * Shows a confirmation window for buying a bank safe cell, where two toggles choose between two
 * currencies. Start restores the last choice from PlayerPrefs and wires the buttons. Setup shows
 * the same price in both money views and stores the callback. Yes saves the choice, passes it to
 * the callback and closes the window.
 */
using System;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank.SubUis
{
    public class BuyBankSafeCellWindowCompound : MonoBehaviour
    {
        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField]
        private Toggle premiumMoneyToggle;

        [SerializeField]
        private Toggle articuleMoneyToggle;

        [SerializeField]
        private GameObject premiumMoneyView;

        [SerializeField]
        private GameObject articuleMoneyView;

        [SerializeField]
        private Button yesButton;

        [SerializeField]
        private Button noButton;

        private Action<bool> confirmHandler;

        private void Start()
        {
            // If the key has never been saved, GetInt returns 0, which gives false, so the
            // articule toggle starts on.
            var isToggledOn = Convert.ToBoolean(PlayerPrefs.GetInt($"{nameof(BuyBankSafeCellWindowCompound)}_PremiumToggleIsOn"));

            premiumMoneyToggle.isOn = isToggledOn;
            articuleMoneyToggle.isOn = !isToggledOn;

            var uiManager = convergence.Ask<IUiManager>();

            yesButton.onClick.AddListener(() =>
            {
                // The current choice is saved so that the next Start restores it.
                PlayerPrefs.SetInt($"{nameof(BuyBankSafeCellWindowCompound)}_PremiumToggleIsOn", Convert.ToInt32(premiumMoneyToggle.isOn));

                // The callback receives true when premium money was chosen.
                confirmHandler(premiumMoneyToggle.isOn);

                uiManager.CloseUiInstance(gameObject);
            });

            noButton.onClick.AddListener(() => uiManager.CloseUiInstance(gameObject));
        }

        internal void Setup(long priceCoins, Action<bool> confirmHandler)
        {
            // With a price of 50, the premium view gets (0, 50, 0, 0) and the articule view gets
            // (0, 0, 0, 50), so the same price is shown in a different slot.
            premiumMoneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(0L, priceCoins, 0L, 0L);
            articuleMoneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(0L, decimal.Zero, 0L, priceCoins);

            this.confirmHandler = confirmHandler;
        }
    }
}
