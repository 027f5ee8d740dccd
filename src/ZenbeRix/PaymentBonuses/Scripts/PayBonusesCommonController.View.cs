using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    /// <summary>
    /// The common tab's view: the payments data's texts, a button per bonus amount (the chosen one shows its bonus's
    /// text and items), the offers' table and the time left; on a mobile player the store's products, else the pay
    /// button.
    /// </summary>
    public partial class PayBonusesCommonController
    {
        private void UpdateView()
        {
            _bindings.DescriptionLabel.text = Model.Description;
            _bindings.MoneyRealLabel.text = Model.MoneyReal?.Count.ToString();
            _bindings.LastPaymentLabel.text = Model.LastPayment?.Count;

            _activeSummButton = null;
            _summButtons.ForEach(b => Destroy(b.gameObject));
            _summButtons.Clear();
            foreach (Bonus bonus in Model.Bonuses?.List ?? new List<Bonus>())
            {
                PayBonusesSummButton button = Instantiate(_bindings.SummButtonPrototype, _bindings.SummButtonsGroup);
                button.Model = bonus;
                button.OnClicked = OnSummButtonClicked;
                _summButtons.Add(button);
            }
            if (_summButtons.Count > 0)
                OnSummButtonClicked(_summButtons[0]);

            _offers.ForEach(o => Destroy(o.gameObject));
            _offers.Clear();
            foreach (BonusOffer offer in Model.BonusesOffers?.List ?? new List<BonusOffer>())
            {
                PayBonusesOfferRow row = Instantiate(_bindings.OfferRowPrototype, _bindings.OffersGroup);
                row.Model = offer;
                _offers.Add(row);
            }

            _bindings.OpenPaySystemButton.gameObject.SetActive(!Application.isMobilePlatform);
            if (!Application.isMobilePlatform)
                ChoosePayButtonBehaviour();
            else if (_mobileOffers.Count == 0)
                Shortcuts.PurchaseController.Initialize(ProceedProducts);

            // The countdown starts here when the tab shows, else when it is shown.
            if (gameObject.activeInHierarchy)
                OnEnable();
        }

        private void OnSummButtonClicked(PayBonusesSummButton button)
        {
            _activeSummButton?.SetActive(false);
            _activeSummButton = button;
            button.SetActive(true);
            _bindings.BonusTextLabel.text = button.Model.Text;

            _bonusItems.ForEach(i => Shortcuts.ItemsFactory.ReturnItemToPool(i));
            _bonusItems.Clear();
            if (button.Model.Arts == null)
                return;
            OnLoadArts?.Invoke(button.Model, models =>
            {
                // The items of a bonus no longer chosen are not shown.
                if (_activeSummButton != button)
                    return;
                models.ForEach(model => _bonusItems.Add(Shortcuts.ItemsFactory.ProduceRegularItemFromPool(model, _bindings.BonusItemsGroup)));
            });
        }
    }
}
