/*
 * Renders one purchasing status message and decides whether its OK button is visible. Each On
 * method looks up a localized string by key and fills in the error text where one is given. The
 * button is hidden while initialization, purchase or confirmation is in progress, and shown once
 * there is a failure or a confirmed purchase to acknowledge. The localization provider is resolved
 * in Awake, so it must be registered before this object is instantiated.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Purchasing
{
    internal class PurchasingIndicationsInstance : ConvergedMonoBehaviour, IUi
    {
        /// <summary>
        /// Explicit IUi implementation, so code holding the interface reaches this component's own
        /// GameObject.
        /// </summary>
        GameObject IUi.gameObject => base.gameObject;


        [SerializeField] private AbstractUiConfig uiMark;
        [SerializeField] private TextMeshProUGUI messageField;
        [SerializeField] private GameObject okButtonRoot;


        private IRawLocalizationDataProvider localizations;


        public AbstractUiConfig UiConfig => uiMark;


        protected override void Awake()
        {
            base.Awake();

            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
        }

        public void OnInitializeBegin()
        {
            messageField.text = localizations.GetLocalizedString("Purchasing.Initializing");
            okButtonRoot.SetActive(false);
        }

        public void OnInitializeFailure(string error)
        {
            // Every %ERROR% occurrence is replaced; for example, a template "Failed: %ERROR%" with
            // error "timeout" becomes "Failed: timeout", and a null error removes the placeholder.
            messageField.text = localizations.GetLocalizedString("Purchasing.InitializeFailed")
                .Replace("%ERROR%", error);
            
            okButtonRoot.SetActive(true);
        }

        public void OnPurchaseBegin()
        {
            messageField.text = localizations.GetLocalizedString("Purchasing.PurchaseUnderway");
            okButtonRoot.SetActive(false);
        }
        
        public void OnPurchaseFailure(string error)
        {
            messageField.text = localizations.GetLocalizedString("Purchasing.PurchaseFailed")
                .Replace("%ERROR%", error);
            
            okButtonRoot.SetActive(true);
        }

        public void OnPurchaseConfirmationBegin()
        {
            messageField.text = localizations.GetLocalizedString("Purchasing.ConfirmingPurchase");
            okButtonRoot.SetActive(false);
        }

        public void OnPurchaseConfirmationSuccess()
        {
            messageField.text = localizations.GetLocalizedString("Purchasing.PurchaseConfirmed");
            okButtonRoot.SetActive(true);
        }

        public void OnPurchaseConfirmationFailure(string error)
        {
            messageField.text = localizations.GetLocalizedString("Purchasing.PurchaseConfirmationFailed")
                .Replace("%ERROR%", error);
            
            okButtonRoot.SetActive(true);
        }
    }
}
