/*
 * Drives one lucky wheel purchase button. Assigning Model fills in the title and price display,
 * picks a ButtonType from the model's ArtId or MoneyType, and works out Blocked by comparing the
 * price with what the player holds. Clicks play a short shrink-and-restore tween before raising
 * OnClick, and pointer enter and exit, including those from extra raycast targets wired in Start,
 * raise OnMoveIn and OnMoveOut. SetActive only restyles unblocked buttons.
 */
using System;
using Prividex.Code.Common.Abstractions.PlayerData;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using ZenbeRix.Common.Universal;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelButtonController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        public event Action<LuckyWheelButtonController> OnClick;
        public event Action<LuckyWheelButtonController> OnMoveIn;
        public event Action<LuckyWheelButtonController> OnMoveOut;

        [SerializeField]
        private LuckyWheelButtonBindings _bindings = null;

        private LuckyWheelButton data;
        public LuckyWheelButton Model
        {
            get
            {
                return data;
            }
            // Every assignment re-runs UpdateView, which also adds another click listener to the
            // main button.
            set
            {
                data = value;
                UpdateView();
            }
        }
        public Image Background => _bindings.BackgroundImage;
        public bool Blocked { get; private set; }
        public LuckyWheelButtonType ButtonType { get; private set; }

        private void Start()
        {
            _bindings.ExtraPointersToRaycastArea.ForEach(i =>
            {
                // The handlers ignore eventData, so passing null is harmless.
                i.PointerEnterHandler = () => OnPointerEnter(null);
                i.PointerExitHandler = () => OnPointerExit(null);
            });

            _bindings.ExtraButtonsToRaycastArea.ForEach(btn =>
            {
                btn.onClick.AddListener(OnButtonClick);
            });
        }

        private void UpdateView()
        {
            _bindings.TitleLabel.text = Model.Title;
            // A non-zero ArtId takes precedence over MoneyType.
            if (Model.ArtId != 0)
            {
                ButtonType = LuckyWheelButtonType.Art;
                if (string.IsNullOrEmpty(Model.ArtPic))
                {
                    _bindings.MoneyView.ShowArticuleGroup = true;
                    _bindings.MoneyView.UpdateFromValues(0, 0, 0, (long) Model.Price);
                    _bindings.MoneyView.gameObject.SetActive(true);
                }
                else
                {
                    // Takes the text between the first "/" and the first ".": "a/123.png" gives
                    // start 2 and length 5 - 1 - 1 = 3, so the result is "123". Convert.ToInt64
                    // below throws if that text is not numeric.
                    var itemArticuleId = Model.ArtPic.Substring(
                        Model.ArtPic.IndexOf("/") + 1, Model.ArtPic.IndexOf(".") - Model.ArtPic.IndexOf("/") - 1);
                    _bindings.ItemAmountLabel.text = Model.Price.ToString();

                    Shortcuts.ItemsInfoProvider.FetchItemModelsForItemArticuleIds(
                        new long[]{ Convert.ToInt64(itemArticuleId) }, (models) =>
                        {
                            _bindings.Item.Model = models[0];
                            _bindings.ItemContainer.SetActive(true);
                        }, false);
                }
                // && binds tighter than ||: with ArtCount 3 and Price 5 the button is blocked.
                // With ArtCount 0, ArticuleMoney 10 and Price 5 it is not.
                Blocked = Model.ArtCount == 0
                    && Shortcuts.CurrentPlayer.GetPlayerModel().ArticuleMoney < Model.Price
                    || Model.ArtCount != 0
                    && Model.ArtCount < Model.Price;
            }
            else if (Model.MoneyType == 1)
            {
                ButtonType = LuckyWheelButtonType.Gold;
                _bindings.MoneyView.ShowCoinGroup = true;
                _bindings.MoneyView.UpdateFromValues((long) Model.Price, 0, 0, 0);
                _bindings.MoneyView.gameObject.SetActive(true);
                Blocked = Shortcuts.CurrentPlayer.GetPlayerModel().CoinsTotal < Model.Price;
            }
            else if (Model.MoneyType == 2)
            {
                ButtonType = LuckyWheelButtonType.Crystal;
                _bindings.MoneyView.ShowPremiumGroup = true;
                _bindings.MoneyView.UpdateFromValues(0, Model.Price, 0, 0);
                _bindings.MoneyView.gameObject.SetActive(true);
                Blocked = Shortcuts.CurrentPlayer.GetPlayerModel().PremiumMoney < Model.Price;
            }
            else if (Model.MoneyType == 3)
            {
                ButtonType = LuckyWheelButtonType.Teeth;
                _bindings.MoneyView.ShowTeethGroup = true;
                _bindings.MoneyView.UpdateFromValues(0, 0, (long) Model.Price, 0);
                _bindings.MoneyView.gameObject.SetActive(true);
                Blocked = Shortcuts.CurrentPlayer.GetPlayerModel().TeethTotal < Model.Price;
            }
            // If no branch matched, ButtonType and Blocked keep their earlier values, which start
            // as defaults.
            _bindings.BackgroundImage.color = Blocked ? _bindings.BlockedColor : _bindings.UnblockedColor;
            _bindings.CanvasGroup.alpha = Blocked ? .99f : 1f;
            _bindings.Button.interactable = !Blocked;
            _bindings.ExtraButtonsToRaycastArea.ForEach(btn => btn.interactable = !Blocked);
            _bindings.Button.onClick.AddListener(OnButtonClick);
        }

        public void SetActive(bool value)
        {
            // A blocked button keeps its blocked styling whatever value is passed.
            if (Blocked)
            {
                return;
            }
            // Only changes the look; interactability set in UpdateView is untouched.
            _bindings.BackgroundImage.color = value ? _bindings.UnblockedColor : _bindings.BlockedColor;
            _bindings.CanvasGroup.alpha = value ? 1f : .99f;
        }

        private void OnButtonClick()
        {
            // OnClick fires only after the scale goes to 0.9 and back to 1, each over 0.1 time
            // units.
            Shortcuts.Tweener.TweenTransformScaleTo(this.transform, new Vector3(.9f, .9f, .9f), .1f, 0,
            Prividex.Code.Modules.Tweener.Abstractions.TweenerEasing.Linear, () =>
            {
                Shortcuts.Tweener.TweenTransformScaleTo(this.transform, new Vector3(1f, 1f, 1f), .1f, 0,
                Prividex.Code.Modules.Tweener.Abstractions.TweenerEasing.Linear, () =>
                {
                    OnClick?.Invoke(this);
                });
            });
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            OnMoveIn?.Invoke(this);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            OnMoveOut?.Invoke(this);
        }
    }
}
