/*
 * Renders one time-limited payment bonus card from a Timebonus model. Assigning Model rebuilds the
 * card: it composes a localized title from the pay thresholds, returns earlier item views to the
 * pool, requests item models by article id asynchronously and places each produced item in the
 * guaranteed, one-of or chance group by its art type. While the object is active, a coroutine
 * timer refreshes the expiry label. OnEnable restarts that timer when a model is already set, and
 * OnDestroy returns the items held by the card to the pool.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZenbeRix.Common.Universal;
using static ZenbeRix.Common.Universal.Shortcuts;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesPromoItemController : MonoBehaviour
    {
        [SerializeField]
        private PayBonusesPromoItemBindings _bindings;

        private Timebonus _model;

        public Timebonus Model
        {
            get => _model;
            // Setting the model rebuilds the whole card at once, and UpdateView reads
            // Model.Description straight away, so the assigned value must not be null.
            set
            {
                _model = value;
                UpdateView();
            }
        }

        /// <summary>
        /// Item views taken from the pool for this card; they are handed back on every rebuild and
        /// on destroy.
        /// </summary>
        private List<IItem> _items = new List<IItem>();

        private void Start()
        {
            _bindings.GuaranteedItemsLabel.text = Localization.GetLocalizedString("formManager.pay_bonus_items_guaranteed");
            _bindings.OneOfItemsLabel.text = Localization.GetLocalizedString("formManager.pay_bonus_items_one_of");
            _bindings.ChanceItemsLabel.text = Localization.GetLocalizedString("formManager.pay_bonus_items_chance");
        }

        private void OnEnable()
        {
            // Coroutines do not survive deactivation of the GameObject, so re-enabling restarts
            // the timer. Without a model there is no expiry to show.
            if (Model != null)
                SetTimer();
        }

        private void OnDestroy()
        {
            _items.ForEach(i => ItemsFactory.ReturnItemToPool(i));
        }

        private void UpdateView()
        {
            _bindings.TitleLabel.text = GetTitle();
            _bindings.DescriptionLabel.text = Model.Description;
            _bindings.DescriptionLabel.gameObject.SetActive(!string.IsNullOrEmpty(Model.Description));

            // The previous model's item views go back to the pool before new ones are fetched, so
            // pooled objects are neither leaked nor shown twice.
            _items.ForEach(i => ItemsFactory.ReturnItemToPool(i));
            _items.Clear();
            if (Model.Arts != null)
            {
                List<long> ids = new List<long>();
                Model.Arts.List.ForEach(art => ids.TryAdd(art.Id));
                // Items arrive later through OnItemModelsLoaded, while the groups below are
                // toggled now, before any item exists.
                ItemsInfoProvider.FetchItemModelsForItemArticuleIds(ids.ToArray(), OnItemModelsLoaded);
            }

            // Each group is shown only when at least one art has the matching type: 1 is
            // guaranteed, 2 is one-of and 3 is chance, the same mapping OnItemModelsLoaded uses.
            _bindings.GuaranteedItemsGroup.gameObject.SetActive(Model.Arts?.List.Find(art => art.Type == 1) != null);
            _bindings.OneOfItemsGroup.gameObject.SetActive(Model.Arts?.List.Find(art => art.Type == 2) != null);
            _bindings.ChanceItemsGroup.gameObject.SetActive(Model.Arts?.List.Find(art => art.Type == 3) != null);

            if (Model.MoneyReal > 0)
            {
                _bindings.MoneyAmountLabel.text = Model.MoneyReal.ToString();
                _bindings.MoneyGroup.gameObject.SetActive(true);
                // money arts type = garanted
                _bindings.GuaranteedItemsGroup.gameObject.SetActive(true);
            }
            else
                _bindings.MoneyGroup.gameObject.SetActive(false);

            // The guaranteed header appears only next to another visible group. For example,
            // guaranteed plus chance shows it, while guaranteed alone hides it.
            _bindings.GuaranteedItemsLabel.gameObject.SetActive(_bindings.OneOfItemsGroup.gameObject.activeSelf ||
                                                                _bindings.ChanceItemsGroup.gameObject.activeSelf);

            // StartCoroutine needs an active object; an inactive card starts its timer from
            // OnEnable instead.
            if (gameObject.activeInHierarchy)
                SetTimer();
        }

        /// <summary>
        /// Matches fetched models back to arts by article id. Arts without a fetched model are
        /// skipped, and so are types other than 1 to 3. Each art's amount is written onto its model
        /// before the item view is produced.
        /// </summary>
        private void OnItemModelsLoaded(List<IItemModel> models)
        {
            foreach (var art in Model.Arts.List)
            {
                IItemModel model = models.Find(m => m.ArticuleId == art.Id);
                if (model == default) continue;
                model.Amount = art.Amount;
                switch (art.Type)
                {
                    case 1:
                        _items.Add(ItemsFactory.ProduceRegularItemFromPool(model, _bindings.GuaranteedItemsGroup));
                        break;
                    case 2:
                        _items.Add(ItemsFactory.ProduceRegularItemFromPool(model, _bindings.OneOfItemsGroup));
                        break;
                    case 3:
                        _items.Add(ItemsFactory.ProduceRegularItemFromPool(model, _bindings.ChanceItemsGroup));
                        break;
                }
            }
        }

        /// <summary>
        /// StopAllCoroutines runs first, so a model change while the card is active never leaves
        /// two timers running.
        /// </summary>
        private void SetTimer()
        {
            if (Model.Expire > 0)
            {
                StopAllCoroutines();
                UpdateTimerLabel();
                // The label is drawn once right away, so it is not blank before the timer's first
                // callback.
                StartCoroutine(CoroutineUtils.CreateTimer(UpdateTimerLabel));
                _bindings.TimeGroup.SetActive(true);
            }
            else
            {
                _bindings.TimeGroup.SetActive(false);
            }
        }

        private void UpdateTimerLabel()
        {
            // Once Expire is zero or less the timer coroutine is stopped, but the label still gets
            // one final write.
            if (Model.Expire <= 0)
                StopAllCoroutines();
            _bindings.TimeLabel.text = TimeUtils.Format(Model.Expire);
        }

        /// <summary>
        /// Builds the title from up to four localized fragments: the first formatted with PayStart,
        /// the second with PayEnd when present, the third again with PayStart when EveryPay is "1",
        /// and a fixed tail. For example, an empty PayEnd with EveryPay "0" yields only fragments
        /// one and four.
        /// </summary>
        private string GetTitle()
        {
            StringBuilder result = new StringBuilder();
            
            result.Append(string.Format(
             Localization.GetLocalizedString("formManager.pay_bonus_title_1"),
             Model.PayStart));


            if (!string.IsNullOrEmpty(Model.PayEnd))
            {
                result.Append(string.Format(
                             Localization.GetLocalizedString("formManager.pay_bonus_title_2"),
                             Model.PayEnd));
            }

            if (!string.IsNullOrEmpty(Model.EveryPay) && Model.EveryPay == "1")
            {
                result.Append(string.Format(
                                 Localization.GetLocalizedString("formManager.pay_bonus_title_3"),
                                 Model.PayStart));
            }

            result.Append(Localization.GetLocalizedString("formManager.pay_bonus_title_4"));
            return result.ToString();
        }
    }
}
