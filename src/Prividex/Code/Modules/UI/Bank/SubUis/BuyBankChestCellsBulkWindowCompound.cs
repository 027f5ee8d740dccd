/*
 * Yes/no window for buying several bank chest cells at once. Setup writes the cell count into the
 * term text, puts the coin price into the money view and stores the callback. Yes runs the
 * callback and closes the window; no only closes it.
 */
using System;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank.SubUis
{
    public class BuyBankChestCellsBulkWindowCompound : MonoBehaviour
    {
        #region SerializeField

        [SerializeField] private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField] private TextMeshProUGUI termField;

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
                // Runs the purchase callback before closing; the callback is null until Setup has
                // run.
                confirmHandler.Invoke();
                uiManager.CloseUiInstance(gameObject);
            });
            noButton.onClick.AddListener(() => uiManager.CloseUiInstance(gameObject));
        }

        internal void Setup(int cellsQuantity, long priceCoins, Action confirmHandler)
        {
            // The placeholder is replaced in the live text: 5 cells turns "%1" into "5". After
            // that the text holds no %1, so a later Setup on the same window leaves the count
            // unchanged.
            termField.text = termField.text.Replace("%1", cellsQuantity.ToString());
            moneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(priceCoins, 0, 0, 0);
            this.confirmHandler = confirmHandler;
        }

        #endregion
    }
}
