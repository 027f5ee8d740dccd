/*
 * Fills the general payment tab with three things: a countdown label driven by the payments model,
 * mobile store offers laid out in two rows, and a pay button. The button's action depends on
 * whether the game model supplies a social network shop link. Assigning Model stores the payments
 * data and calls UpdateView, and OnEnable restarts the countdown only once a model exists. Another
 * controller decrements the same PaymentsRoot on a timer, so the label reads Timeout.Count instead
 * of keeping its own count. OnLoadArts is assigned by the owning window and lets this tab request
 * item models for a bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZenbeRix.Common.Universal;
using UnityEngine;
using UnityEngine.Networking;
using TMPro;
using Prividex.Code.Modules.UI.Purchasing;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public partial class PayBonusesCommonController : MonoBehaviour
    {
        public Action<Bonus, Action<List<IItemModel>>> OnLoadArts;

        private List<PayBonusesSummButton> _summButtons = new List<PayBonusesSummButton>();
        private List<IItem> _bonusItems = new List<IItem>();
        private List<PayBonusesOfferRow> _offers = new List<PayBonusesOfferRow> ();
        private List<PurchasingProductItem> _mobileOffers = new List<PurchasingProductItem> ();
        private PaymentsRoot _model;
        [SerializeField] private PayBonusesCommonBindings _bindings;
        // The web shop is a host of its own, a setting of the window.
        [SerializeField] private string _shopUrl = "https://shop.game.example/";
        private PayBonusesSummButton _activeSummButton;

        public PaymentsRoot Model
        {
            get { return _model; }
            set
            {
                _model = value;
                UpdateView();
            }
        }

        private void OnEnable()
        {
            if (Model != null)
            {
                // StopAllCoroutines runs first so re-enabling the tab never leaves two timers
                // updating the label, and the immediate call shows the current value before the
                // first tick.
                StopAllCoroutines();
                UpdateTimerLabel();
                StartCoroutine(CoroutineUtils.CreateTimer(UpdateTimerLabel));
            }
        }

        private void ProceedProducts()
        {
            List<Prividex.Code.Modules.Purchasing.Abstractions.IPurchasingProduct> products =
                Shortcuts.PurchaseController.GetProducts();
            foreach (Prividex.Code.Modules.Purchasing.Abstractions.IPurchasingProduct product in products)
            {
                // The first three offers go to row 1 and the rest to row 2. With five products,
                // counts 0, 1 and 2 pick row 1, and counts 3 and 4 pick row 2.
                PurchasingProductItem item = Instantiate(
                    _bindings.MobileOfferPrototype, 
                    _mobileOffers.Count < 3 ? _bindings.MobileOffersRow1 : _bindings.MobileOffersRow2);
                // Each closure captures its own loop variable, so every button buys its own
                // product.
                item.Setup(product, product.CrystalsAmount, product.NameCoinsAmount, 
                    product.IsBestValue, () => Shortcuts.PurchaseController.PurchaseProduct(product));
                _mobileOffers.Add(item);
            }
        }

        private void UpdateTimerLabel()
        {
            // At zero or below the timer is stopped, but the label is still written once more with
            // the final count.
            if (Model.Timeout.Count <= 0)
            {
                StopAllCoroutines();
            }
            long count = Model.Timeout.Count;
            TimeLocalizationFormat format = TimeLocalizationFormat.DaysHoursMinutesSeconds;
            int elementsCount = 4;
            _bindings.WipeDateValueLabel.text = TimeUtils.Format(ref count, ref format, ref elementsCount);
        }

        private void ChoosePayButtonBehaviour()
        {
            // Clearing listeners first keeps repeated calls from stacking several actions on one
            // click.
            _bindings.OpenPaySystemButton.onClick.RemoveAllListeners();

            string shopLink = Shortcuts.GameModelProvider.GetGameModel().SocNetShop;
            
            if (string.IsNullOrEmpty(shopLink))
            {
                string nickname = Shortcuts.CurrentPlayer.GetPlayerModel().Nickname;
                // The nickname is escaped so spaces or symbols in it cannot break the query
                // string.
                shopLink = _shopUrl + "?nickname=" + UnityWebRequest.EscapeURL(nickname);
                _bindings.OpenPaySystemButton.onClick.AddListener(() => Application.OpenURL(shopLink));
            }
            else
            {
                _bindings.OpenPaySystemButton.onClick.AddListener(() =>
                {
                    OpenStepperForm(PayForWeb);
                });
            }
        }

        private void OpenStepperForm(Action<int> onCommit)
        {
            GameObject form =
                Shortcuts.UIManager.OpenArbitraryUi(Prividex.Code.Modules.UI.Management.Abstractions.Uis
                    .StepperForm);
            form.GetComponent<StepperForm.Scripts.IStepperForm>()
                .Show(Shortcuts.Localization.GetLocalizedString("common.window_payment_title"),
                    Shortcuts.Localization.GetLocalizedString("common.window_payment_crystal"), value =>
                    {
                        onCommit?.Invoke(value);
                        // The form may already be destroyed when the value is committed, and
                        // Unity's null check skips closing it in that case.
                        if (form != null)
                        {
                            Shortcuts.UIManager.CloseUiInstance(form);
                        }
                    });
        }

        private void PayForWeb(int value)
        {
        }

        private void PayForSteam(int value)
        {
        }
    }
}
