/*
 * Shows a confirmation window for buying extended bank access for a given number of days at a
 * premium price. Setup waits until the convergence reports that localization is done, then shows
 * the price, fills the term into the localized text and stores the purchase callback. Yes runs
 * that callback and then closes the window through the UI manager, while No only closes it.
 */
using System;
using System.Collections;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Bank.SubUis
{
    public class BuyBankExtendedAccessWindowCompound : MonoBehaviour, ILocalizationDoneResponder
    {
        [SerializeField]
        private com.rensavik.Unity.Convergence.Abstractions.AbstractConvergence convergence;

        [SerializeField]
        private GameObject moneyView;

        [SerializeField]
        private TextMeshProUGUI termField;

        [SerializeField]
        private Button yesButton;

        [SerializeField]
        private Button noButton;

        private Action confirmHandler;

        private bool isLocalizationDone;

        private void Awake()
        {
            // Registering in Awake lets the convergence call OnLocalizationDone on this window,
            // and OnDestroy undoes the registration.
            convergence.Register(this);
        }

        private void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        private void Start()
        {
            // The UI manager is looked up once here and captured by both button listeners.
            var uiManager = convergence.Ask<IUiManager>();

            yesButton.onClick.AddListener(() =>
            {
                // Yes runs the stored purchase callback before closing the window.
                confirmHandler();
                uiManager.CloseUiInstance(gameObject);
            });

            noButton.onClick.AddListener(() => uiManager.CloseUiInstance(gameObject));
        }

        internal void Setup(int termDays, decimal pricePremium, Action confirmHandler)
        {
            StartCoroutine(SetupCoroutine());

            IEnumerator SetupCoroutine()
            {
                // This checks the flag once per frame until OnLocalizationDone sets it. Price,
                // term and callback are applied only after that, because the Replace below works
                // on whatever text the field holds at that moment.
                while (!isLocalizationDone)
                {
                    yield return null;
                }

                moneyView.GetComponent<IGeneralMoneyView>().UpdateFromValues(0L, pricePremium, 0L, 0L);

                // With termDays 30, the "%1" in the localized text becomes "30".
                termField.text = termField.text.Replace("%1", termDays.ToString());

                this.confirmHandler = confirmHandler;
            }
        }

        public void OnLocalizationDone()
        {
            isLocalizationDone = true;
        }
    }
}
