/*
 * Handles pointer input on one medal cell. The pair holds two Medal objects: the second is used on
 * the temporary tab and the first on the permanent tabs. Hovering outside touch mode shows the
 * medal hint and re-shows it each frame until the pointer leaves or the object is disabled or
 * destroyed. A click shows the hint under a shade and, if the medal is purchasable, opens the buy
 * window. The purchase result then updates both medals, the player's currency and the rewards
 * model.
 */
using System;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using TMPro;
using VelroLix.CharacterInfo;
using VelroLix.Rewards.BuyMedalWindow;
using VelroLix.Rewards.MedalHint.Interfaces;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace VelroLix.Rewards
{
    public class MedalPointerInteractionController : ConvergedMonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Button _button;
            
        /// <summary>
        /// True only while this cell has shown the hover hint. Exit, disable and destroy hide the
        /// hint only in that case.
        /// </summary>
        private bool           _isPointerOver;
        private (Medal, Medal) _modelsPair;
        private RewardsModel   _model;
        private BuyMedalWindowCompound _buyMedalUiCtrlr;
        private ICharacterInfoController characterInfo;
        private RewardTab _tab;
        private IMedalHintController medalInfo;

        internal void SetModel((Medal, Medal) modelsPair, RewardsModel model, RewardTab tab)
        {
            _tab        = tab;
            _modelsPair = modelsPair;
            _model      = model;
            // Clears the previous binding's click handler, so a reused cell reacts only with the
            // current pair and tab.
            _button.onClick.RemoveAllListeners();
            
            _button.onClick.AddListener(() =>
            {
                // Services are resolved on the first click and cached.
                if (characterInfo == null)
                    characterInfo = Convergence.Ask<ICharacterInfoController>();
                if (_buyMedalUiCtrlr == null)
                    _buyMedalUiCtrlr = characterInfo.BuyMedalWindow.GetComponent<BuyMedalWindowCompound>();
                if (medalInfo == null)
                    medalInfo = characterInfo.MedalHint.GetComponent<IMedalHintController>();
                
                // Drops the hover state so that Update stops re-showing the hover hint.
                _isPointerOver = false;
                Convergence.Ask<IMedalHintController>().Hide();
                characterInfo.ShadeObject.SetActive(true);
                // The shade's click handler is replaced rather than added to, so one shade click
                // closes the hint and the buy window once.
                characterInfo.ShadeObject.GetComponent<Button>().onClick.RemoveAllListeners();
                characterInfo.ShadeObject.GetComponent<Button>().onClick.AddListener(() =>
                {
                    medalInfo.Hide();
                    _buyMedalUiCtrlr.Hide();
                    characterInfo.ShadeObject.SetActive(false);
                });
                
                medalInfo.Show(_tab == RewardTab.TemporaryMedalsAndAchievements ? _modelsPair.Item2 : _modelsPair.Item1, _model.ReadOnly);
                // The buy window opens only when every check passes. The cell must not be
                // read-only. On permanent tabs the first medal must be not yet passed and buyable.
                // On the temporary tab the second medal must have no award time left, the first
                // must not be passed, and the second must be buyable.
                if (model.ReadOnly)
                    return;
                if (tab != RewardTab.TemporaryMedalsAndAchievements && modelsPair.Item1.HasPassed)
                    return;
                if (tab == RewardTab.TemporaryMedalsAndAchievements && (modelsPair.Item2.AwardTime > 0 || modelsPair.Item1.HasPassed))
                    return;
                if (tab != RewardTab.TemporaryMedalsAndAchievements && !modelsPair.Item1.CanBeBought)
                    return;
                if (tab == RewardTab.TemporaryMedalsAndAchievements && !modelsPair.Item2.CanBeBought)
                    return;
                
                characterInfo.BuyMedalWindow.SetActive(true);
                _buyMedalUiCtrlr.SetModel(tab == RewardTab.TemporaryMedalsAndAchievements ? modelsPair.Item2 : modelsPair.Item1, model.TemporaryShop.TimeLimits);
                // Subscribed each time the window opens; onMedalPurchaseInfo removes the
                // subscription when a result arrives.
                _buyMedalUiCtrlr.OnMedalPurchaseInfo += onMedalPurchaseInfo;
            });
        }

        internal void Deinitialize()
        {
            // Tolerates a missing convergence context or hint service.
            Convergence?.Ask<IMedalHintController>()?.Hide(); 
            _tab = RewardTab.PermanentMedals;
            _isPointerOver = false;
            _button.onClick.RemoveAllListeners();
        }

        private void onMedalPurchaseInfo(MedalPurchaseInfo buyInfo)
        {
            // Detaches first so each result is processed once.
            _buyMedalUiCtrlr.OnMedalPurchaseInfo -= onMedalPurchaseInfo;
            _buyMedalUiCtrlr.Hide();
            
            if (buyInfo.IsError)
                onError(buyInfo.ErrorMessage);
            else
            {
                if (buyInfo.PurchasedSuccessfully)
                {
                    if (!buyInfo.IsPermanent)
                    {
                        // TimeLimit.Limit is in hours and AwardTime in seconds, so a limit of 24
                        // adds 86400 to both medals.
                        _modelsPair.Item1.AwardTime += buyInfo.TimeLimit.Limit * 60 * 60;
                        _modelsPair.Item2.AwardTime += buyInfo.TimeLimit.Limit * 60 * 60;
                    }
                    
                    // Both medals of the pair are marked as passed, whichever one was bought.
                    _modelsPair.Item1.SetSilentHasPassed(true);
                    _modelsPair.Item2.SetSilentHasPassed(true);

                    if (buyInfo.PaymentOption == PaymentOption.Crystals)
                        _model.Crystals = Mathf.RoundToInt(buyInfo.CrystalsAfter * 100f);
                    else
                        _model.Arts -= buyInfo.CoinsPrice;
                    
                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    // The purchase event lets listeners such as HeaderView refresh. The completion
                    // text is shown through the same message display as errors.
                    _model.FireOnSomeMedalBought();
                    onError(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("PersBot.MedalBuyer_complete"));
                }
            }
            
            // Runs for errors, for successes and for results that are neither, closing the hint
            // and shade in each case.
            medalInfo.Hide();
            characterInfo.ShadeObject.SetActive(false);
        }

        private void onError(string errorMessage)
        {
            IMessageDisplay messageDisplay = Convergence.Ask<IMessageDisplay>();
            messageDisplay.ShowMessage(errorMessage);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (ApplicationConfig.IsTouchMode)
                return;
            _isPointerOver = true;
            Convergence.Ask<IMedalHintController>().Show(_tab == RewardTab.TemporaryMedalsAndAchievements ? _modelsPair.Item2 : _modelsPair.Item1, _model.ReadOnly);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (ApplicationConfig.IsTouchMode)
                return;
            if (_isPointerOver)
                Convergence.Ask<IMedalHintController>().Hide();
            _isPointerOver = false;
        }
        
        void OnDisable()
        {
            // Hides a hint this cell showed when the cell is disabled.
            if (_isPointerOver)
            {
                _isPointerOver = false;
                Convergence.Ask<IMedalHintController>().Hide();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (_isPointerOver)
            {
                _isPointerOver = false;
                Convergence.Ask<IMedalHintController>().Hide();
            }
        }

        void Update()
        {
            // Keeps the hint bound to this cell's medal for as long as it is hovered.
            if (_isPointerOver)
                Convergence.Ask<IMedalHintController>().Show(_tab == RewardTab.TemporaryMedalsAndAchievements ? _modelsPair.Item2 : _modelsPair.Item1, _model.ReadOnly);
        }
    }
}
