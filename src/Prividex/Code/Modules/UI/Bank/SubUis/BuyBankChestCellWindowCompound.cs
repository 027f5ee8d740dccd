/*
 * Yes/no window for buying one bank chest cell. Setup shows the coin price and stores the
 * callback; yes runs the callback and then closes the window, while no only closes it.
 */
using System;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank.SubUis
{
    public class BuyBankChestCellWindowCompound : MonoBehaviour
    {
        #region SerializeField

        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField] private GameObject moneyView;

        [SerializeField] private Button yesButton;

        [SerializeField] private Button noButton;

        #endregion

        private Action confirmHandler;

        #region Methods

        // ReSharper disable once UnusedMember.Local
        private void Start()
        {
            // ReSharper disable once PossibleNullReferenceException
            var uiManager = convergence.Ask<IUiManager>();
            yesButton.onClick.AddListener(() =>
            {
                // This needs Setup to have supplied the handler before the click.
                confirmHandler.Invoke();
                uiManager.CloseUiInstance(gameObject);
            });
            noButton.onClick.AddListener(() => uiManager.CloseUiInstance(gameObject));
        }

        internal void Setup(long priceCoins, Action confirmHandler)
        {
            // The price goes in the first value slot of the money view, the slot the exchange
            // window uses for coins.
            moneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(priceCoins, 0, 0, 0);
            this.confirmHandler = confirmHandler;
        }

        #endregion
    }
}
