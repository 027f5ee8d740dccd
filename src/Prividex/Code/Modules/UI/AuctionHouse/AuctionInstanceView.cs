/*
 * Shows the auction screen's currency and clan-money parts and keeps them in step with an
 * AuctionInstanceModel. Awake hides the coin, premium and clan-toggle objects until SetModels
 * supplies a model. SetModels picks coin or premium by IsCrystal, subscribes to three model events
 * and then runs each update once, so the view matches the model's current state. When localization
 * finishes, the tabs are sorted again through AuctionTabsSorter.
 */
using System;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse
{
    internal class AuctionInstanceView : MonoBehaviour, ILocalizationDoneResponder
    {
        [SerializeField] private AuctionInstanceBindings bindings;
        
        private AuctionInstanceModel model;
        
        private void Awake()
        {
            bindings.ClanMoneyToggleRoot.SetActive(false);
            bindings.CoinRootObjects.ForEach(targetObject => targetObject.SetActive(false));
            bindings.PremiumRootObjects.ForEach(targetObject => targetObject.SetActive(false));
        }

        internal void SetModels(AuctionInstanceModel auctionModel)
        {
            model = auctionModel;
            
            bindings.CoinRootObjects.ForEach(targetObject => targetObject.SetActive(!model.IsCrystal));
            bindings.PremiumRootObjects.ForEach(targetObject => targetObject.SetActive(model.IsCrystal));
            bindings.ClanMoneyToggleRoot.SetActive(model.ClanMoneyAllowed);

            model.OnUseClanMoneyChange += UpdateClanMoneyVisibility;
            model.OnClanMoneyChange += UpdateClanMoneyValues;
            model.OnAddLotAvailabilityChange += UpdateAddLotAvailability;

            UpdateAddLotAvailability();
            UpdateClanMoneyVisibility();
            UpdateClanMoneyValues();
        }

        public void OnLocalizationDone()
        {
            UpdateAddLotAvailability();            
        }

        /// <summary>
        /// Reads nothing from the model; any change in add-lot availability just reruns the tab
        /// ordering and layout pass.
        /// </summary>
        private void UpdateAddLotAvailability()
        {
            AuctionTabsSorter.Sort(bindings.TabsInOrder, bindings.TabsLayouts, bindings.TabsLayoutsRectTransforms);
        }

        private void UpdateClanMoneyValues()
        {
            // Each display gets only its own currency, with the other slots set to zero; crystals
            // go in the decimal slot.
            bindings.ClanCoinsMoneyDisplay.UpdateFromValues((long)model.ClanCoins, 0M, 0L, 0L);
            bindings.ClanCrystalsMoneyDisplay.UpdateFromValues(0L, model.ClanCrystals, 0L, 0L);
        }

        private void UpdateClanMoneyVisibility()
        {
            // Exactly one of the player and clan money layouts is active at a time.
            bindings.PlayerMoneyLayout.SetActive(!model.UseClanMoney);
            bindings.ClanMoneyLayout.SetActive(model.UseClanMoney);
        }
    }
}
