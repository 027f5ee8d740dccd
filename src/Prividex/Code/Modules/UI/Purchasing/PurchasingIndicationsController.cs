/*
 * Shows a single purchasing status popup driven by purchase-progress events. Each begin, failure
 * or confirmation event opens the popup through the UI manager if it is not already open, then
 * forwards the event to it. A successful initialization closes the popup. The UI manager is
 * fetched in HandleAllReady, so that call must come before any progress event arrives. The open
 * popup is held in one field, so repeated events reuse the same instance instead of stacking
 * popups.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Purchasing.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Purchasing
{
    internal class PurchasingIndicationsController : ConvergedMonoBehaviour, IPurchaseProgressHandler, IAllReadyHandler
    {
        /// <summary>
        /// Prefab handed to the UI manager when the popup opens; the manager returns the live
        /// instance that gets stored below.
        /// </summary>
        [SerializeField] private PurchasingIndicationsInstance uiPrefab;


        private IUiManager uiManager;
        /// <summary>
        /// Null while no popup is open; CloseIfOpen resets it so the next event opens a fresh
        /// popup.
        /// </summary>
        private PurchasingIndicationsInstance instance;


        public void HandleAllReady()
        {
            uiManager = Convergence.Ask<IUiManager>();
        }

        public void HandleInitializeBegin()
        {
            OpenIfClosed();
            instance.OnInitializeBegin();
        }

        public void HandleInitializeSuccess()
        {
            CloseIfOpen();
        }

        public void HandleInitializeFailure(string error)
        {
            OpenIfClosed();
            instance.OnInitializeFailure(error);
        }

        public void HandlePurchaseBegin(IPurchasingProduct product)
        {
            OpenIfClosed();
            instance.OnPurchaseBegin();
        }

        public void HandlePurchaseSuccess(IPurchasingProduct product)
        {
        }

        public void HandlePurchaseFailure(IPurchasingProduct product, string error)
        {
            OpenIfClosed();
            instance.OnPurchaseFailure(error);
        }

        public void HandlePurchaseConfirmationBegin(IPurchasingProduct product)
        {
            OpenIfClosed();
            instance.OnPurchaseConfirmationBegin();
        }

        public void HandlePurchaseConfirmationSuccess(IPurchasingProduct product)
        {
            OpenIfClosed();
            instance.OnPurchaseConfirmationSuccess();
        }

        public void HandlePurchaseConfirmationFailure(IPurchasingProduct product, string error)
        {
            OpenIfClosed();
            instance.OnPurchaseConfirmationFailure(error);
        }


        private void CloseIfOpen()
        {
            if (instance != null)
            {
                uiManager.CloseUiInstance(instance.gameObject);
                instance = null;
            }
        }

        private void OpenIfClosed()
        {
            if (instance == null)
            {
                instance = uiManager.OpenArbitraryUi(uiPrefab);
            }
        }
    }
}
