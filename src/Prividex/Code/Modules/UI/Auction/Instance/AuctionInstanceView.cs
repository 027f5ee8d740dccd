/*
 * Shows one auction screen from an AuctionInstanceModel. Awake hides the currency-specific
 * objects, and SetModels then shows either the coin or the premium set, shows the clan-money
 * toggle if the model allows it, and subscribes to three model events. Each handler also runs
 * once, so the view matches the model at once. SetModels must run before any tab refresh, because
 * the coroutine reads the model. Refreshing the tab strip waits a frame, then briefly turns on the
 * layout group for one forced rebuild.
 */
using System.Collections;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Auction.Instance {
    internal class AuctionInstanceView : MonoBehaviour, ILocalizationDoneResponder {
#pragma warning disable 649
        [SerializeField] AuctionInstanceBindings bindings;
#pragma warning restore 649
        private AuctionInstanceModel model;
        /// <summary>
        /// Everything stays hidden until SetModels picks what applies, so no wrong currency flashes
        /// on screen first.
        /// </summary>
        private void Awake() {
            bindings.ClanMoneyToggleRoot.SetActive(false);
            bindings.CoinRootObjects.ForEach(targetObject => targetObject.SetActive(false));
            bindings.PremiumRootObjects.ForEach(targetObject => targetObject.SetActive(false));
        }

        internal void SetModels(AuctionInstanceModel auctionModel) {
            model = auctionModel;
            bindings.CoinRootObjects.ForEach(targetObject => targetObject.SetActive(!model.IsCrystal));
            bindings.PremiumRootObjects.ForEach(targetObject => targetObject.SetActive(model.IsCrystal));
            bindings.ClanMoneyToggleRoot.SetActive(model.ClanMoneyAllowed);
            model.OnUseClanMoneyChange += UpdateClanMoneyVisibility;
            model.OnClanMoneyChange += UpdateClanMoneyValues;
            model.OnAddLotAvailabilityChange += UpdateAddLotAvailability;
            // These calls bring the view in line with the model's current state instead of waiting
            // for the first change event.
            UpdateAddLotAvailability();
            UpdateClanMoneyVisibility();
            UpdateClanMoneyValues();
        }

        public void OnLocalizationDone() {
            UpdateAddLotAvailability();
        }

        private void UpdateAddLotAvailability() {
            // Each call starts its own coroutine, so two calls in one frame run the whole sequence
            // twice.
            StartCoroutine(UpdateTabRelatedStuffNextFrame());
        }

        private IEnumerator UpdateTabRelatedStuffNextFrame() {
            bindings.TabsLayoutRectTransform.gameObject.SetActive(false);
            yield return null;
            bindings.TabsLayoutRectTransform.gameObject.SetActive(true);
            //Forcing layout group to re-arrange items on visibility change
            var tabs = bindings.TabsInOrder;
            bindings.AddLotTab.SetActive(model.IsAddLotAvailable);
            // Turning off bring-to-front and moving every tab to the end, in TabsInOrder order,
            // restores that list's order: for [A, B, C], C ends last and the order reads A, B, C.
            tabs.ForEach(tab => {
                tab.BringToFrontOnActivation = false;
                tab.transform.SetAsLastSibling();
            });
            // The group is enabled only for this rebuild, so the tabs keep their positions when
            // bring-to-front later changes sibling order.
            bindings.TabsLayout.enabled = true;
            LayoutRebuilder.ForceRebuildLayoutImmediate(bindings.TabsLayoutRectTransform);
            bindings.TabsLayout.enabled = false;
            tabs.ForEach(tab => { tab.BringToFrontOnActivation = true; });
        }

        private void UpdateClanMoneyValues() {
            // A display takes four amounts. The coin display gets ClanCoins in the first slot, the
            // crystal display gets ClanCrystals in the second, and every other slot is zero.
            bindings.ClanCoinsMoneyDisplay.UpdateFromValues(model.ClanCoins, 0, 0, 0);
            bindings.ClanCrystalsMoneyDisplay.UpdateFromValues(0, model.ClanCrystals, 0, 0);
        }

        private void UpdateClanMoneyVisibility() {
            // Exactly one of the two money layouts is active at a time.
            bindings.PlayerMoneyLayout.SetActive(!model.UseClanMoney);
            bindings.ClanMoneyLayout.SetActive(model.UseClanMoney);
        }
    }
}
