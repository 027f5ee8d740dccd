/*
 * Confirmation dialog for buying a vault slot. Setup shows the price as coins and stores the
 * action to run on confirm. Start wires the yes button to run that action and then close the
 * dialog, and wires the no button to close it without running it.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance.Contents.DarkVaults
{
    public class BuyVaultSlot : AbstractUiConfig
    {
        [SerializeField] private AbstractGeneralMoneyView moneyView = default!;
        [SerializeField] private Button yesButton = default!;
        [SerializeField] private Button noButton = default!;

        private Action confirmHandler = default!;

        private void Start()
        {
            IUiManager uiManager = MainConvergence.Ask<IUiManager>();
            yesButton.onClick.AddListener(() =>
            {
                // The handler is read at click time, so Setup must have supplied it before yes is
                // pressed, whether Setup ran before or after Start. It runs before the dialog
                // closes.
                confirmHandler();
                uiManager.CloseUiInstance(gameObject);
            });
            noButton.onClick.AddListener(() => uiManager.CloseUiInstance(gameObject));
        }

        internal void Setup(long priceCoins, Action confirmHandler)
        {
            moneyView.UpdateFromValues(priceCoins, 0, 0, 0);
            this.confirmHandler = confirmHandler;
        }
    }
}
