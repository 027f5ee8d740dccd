/*
 * Coordinates the payment and bonuses window: it loads payment, promo and history data from the
 * server, hands each result to its tab controller and runs countdowns that trigger reloads. Start
 * wires the tab callbacks, hides the view by scaling it to zero and requests payments, so the view
 * appears only once payment data arrives. Every request opens the global preloader, and both the
 * success and failure callbacks close it. This controller decrements payment and promo timeouts in
 * place on the objects it hands to the tabs, so the tabs read the live values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesMainController : MonoBehaviour
    {
        /// <summary>
        /// Caches fetched item models per bonus, and is cleared on every payments reload so arts
        /// are fetched again for the new bonus list.
        /// </summary>
        private Dictionary<Bonus, List<IItemModel>> _artModels = new Dictionary<Bonus, List<IItemModel>>();

        [SerializeField] private PayBonusesMainBindings _bindings;
        [SerializeField] private Transform _mainView;
        [SerializeField] private PayBonusesCommonController _commonTabController;
        [SerializeField] private PayBonusesTabController _bonusesTabController;
        [SerializeField] private PayBonusesPromoTabController _promoTabController;
        [SerializeField] private PayBonusesHistoryTabController _historyTabController;
        private PaymentsRoot _paymentsData;
        private PromoRoot _promoData;
        private Coroutine _reloadCoroutine;
        private Coroutine _promoReloadCoroutine;

        private void Start()
        {
            _mainView.localScale = Vector3.zero;
            _commonTabController.OnLoadArts = LoadArts;
            _bonusesTabController.OnLoadArts = LoadArts;
            // Promo and history data are not loaded here, because those tabs request them when
            // enabled.
            _promoTabController.OnAskModel = LoadPromos;
            _historyTabController.OnAskModel = LoadHistory;
            LoadModel();
            UpdateTabsView();
        }

        private void LoadModel()
        {
            _artModels.Clear();
            // Balanced by LoadEnd in OnPaymentDataLoaded or OnDataLoadFailed.
            Shortcuts.GlobalPreloader.LoadBegin();
            LoadingUtils.Get<PaymentsRoot>("xml/infoxml.php?mode=payments2",
                OnPaymentDataLoaded, OnDataLoadFailed, shouldRepeat: false);
        }

        private void LoadPromos()
        {
            Shortcuts.GlobalPreloader.LoadBegin();
            LoadingUtils.Get<PromoRoot>("xml/infoxml.php?mode=timebonus",
                OnPromoDataLoaded, OnDataLoadFailed, shouldRepeat: false);
        }

        private void LoadHistory()
        {
            Shortcuts.GlobalPreloader.LoadBegin();
            LoadingUtils.Get<HistoryRoot>("xml/infoxml.php?mode=lastpayments",
                OnHistoryDataLoaded, OnDataLoadFailed, shouldRepeat: false);
        }

        private void OnPaymentDataLoaded(PaymentsRoot data)
        {
            // LoadEnd comes before the destroyed-object check so the preloader is closed even if
            // the window was destroyed while the request was in flight.
            Shortcuts.GlobalPreloader.LoadEnd();
            if (this == null || gameObject == null) return;
            _paymentsData = data;
            if (_paymentsData.Bonuses?.List != null)
                _paymentsData.Bonuses.List = _paymentsData.Bonuses.List.OrderBy(b => b.Value).ToList();
            // Any running countdown is stopped before a new one starts, so reloads never leave two
            // timers decrementing the same timeout.
            StopReloadCoroutine();
            _reloadCoroutine = StartCoroutine(CoroutineUtils.CreateTimer(DecreasePaymentTimeout));
            _commonTabController.Model = _paymentsData;
            _bonusesTabController.Model = _paymentsData;
            _mainView.localScale = Vector3.one;
        }

        private void DecreasePaymentTimeout()
        {
            // Runs once per timer tick and changes the shared model in place, and the common tab's
            // label reads the same Count.
            _paymentsData.Timeout.Count--;
            if (_paymentsData.Timeout.Count <= 0)
            {
                LoadModel();
                StopReloadCoroutine();
            }
        }

        private void StopReloadCoroutine()
        {
            if (_reloadCoroutine != null)
            {
                StopCoroutine(_reloadCoroutine);
                _reloadCoroutine = null;
            }
        }

        private void OnPromoDataLoaded(PromoRoot data)
        {
            Shortcuts.GlobalPreloader.LoadEnd();
            if (this == null || gameObject == null) return;
            _promoData = data;
            StopPromoReloadCoroutine();
            // The countdown starts only if at least one promo still has time left, and one timer
            // serves all promos.
            foreach (Timebonus promo in _promoData.TimeBonuses)
            {
                if (promo.Expire > 0)
                {
                    _promoReloadCoroutine = StartCoroutine(CoroutineUtils.CreateTimer(DecreasePromoTimeout));
                    break;
                }
            }

            _promoTabController.Model = _promoData;
        }

        private void DecreasePromoTimeout()
        {
            foreach (Timebonus promo in _promoData.TimeBonuses)
            {
                // Promos at zero are skipped. On a tick with expires 0, 1 and 5, the second
                // reaches 0, a reload is requested and the loop stops, so the third stays at 5 for
                // that tick.
                if (promo.Expire == 0) continue;
                promo.Expire--;
                if (promo.Expire <= 0)
                {
                    LoadPromos();
                    StopPromoReloadCoroutine();
                    break;
                }
            }
        }

        private void StopPromoReloadCoroutine()
        {
            if (_promoReloadCoroutine != null)
            {
                StopCoroutine(_promoReloadCoroutine);
                _promoReloadCoroutine = null;
            }
        }

        private void OnHistoryDataLoaded(HistoryRoot data)
        {
            Shortcuts.GlobalPreloader.LoadEnd();
            if (this == null || gameObject == null) return;
            _historyTabController.Model = data;
        }

        private void OnDataLoadFailed(string error)
        {
            Shortcuts.GlobalPreloader.LoadEnd();
            if (this == null || gameObject == null) return;
            Shortcuts.MessageDisplay.ShowMessage(error);
        }

        private void LoadArts(Bonus bonus, Action<List<IItemModel>> onLoaded)
        {
            // Cached models are returned at once, keyed by the Bonus object from the current
            // payments model.
            if (_artModels.ContainsKey(bonus))
            {
                onLoaded?.Invoke(_artModels[bonus]);
            }
            else
            {
                // Ids are collected through TryAdd and fetched in one request.
                List<long> ids = new List<long>();
                bonus.Arts.List.ForEach(art => ids.TryAdd(art.Id));
                Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(ids.ToArray(), models =>
                {
                    foreach (IItemModel model in models)
                    {
                        // Each returned model gets the amount of the first art with a matching id,
                        // and models with no match keep their own amount.
                        Art art = bonus.Arts.List.Find(a => model.ArticuleId == a.Id);
                        if (art != null)
                        {
                            model.Amount = art.Amount;
                        }
                    }

                    _artModels[bonus] = models;
                    onLoaded?.Invoke(_artModels[bonus]);
                });
            }
        }

        private void UpdateTabsView()
        {
            _bindings.CommonTab.SetText(Shortcuts.Localization.GetLocalizedString("formManager.common_info"));
            _bindings.BonusesTab.SetText(Shortcuts.Localization.GetLocalizedString("formManager.pay_bonuses"));
            _bindings.PromosTab.SetText(Shortcuts.Localization.GetLocalizedString("formManager.promos"));
            _bindings.HistoryTab.SetText(Shortcuts.Localization.GetLocalizedString("formManager.pay_history"));
            // The layout is rebuilt immediately so the tabs are sized to their new captions, and
            // then the layout group is disabled so it does not lay them out again.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_bindings.TabsGroupRectTransform);
            _bindings.TabsGroupHorizontalLayout.enabled = false;
        }
    }
}
