/*
 * Shows one temporary-effect item and counts its remaining time down, filling a shadow image as
 * time runs out and raising OnItemExpired once no time is left. SetModel tags the model, hands it
 * to the displayed item, and starts or stops a timer coroutine that calls DecreaseTime. OnDisable
 * stops that coroutine, and OnEnable calls SetModel again with the stored model, so the countdown
 * restarts from the model's Expire value.
 */
using System;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemController : MonoBehaviour
    {
        public Action OnItemExpired;
        
        [SerializeField]
        private AbstractItem _item;

        [SerializeField]
        private Image _shadowImg;

        private IItemModel _model;

        private Coroutine _tickCoroutine;

        private long _timeLeft;

        private float _lifetime;

        private void OnEnable()
        {
            if (_model != null)
            {
                SetModel(_model);
            }
        }

        private void OnDisable()
        {
            if (_tickCoroutine != null)
            {
                StopCoroutine(_tickCoroutine);
                _tickCoroutine = null;
            }
        }

        public void SetModel(IItemModel model)
        {
            _model = model;

            // The model is kept even while the object is inactive, so that OnEnable can apply it
            // later.
            if (!gameObject.activeInHierarchy)
            {
                return;
            }

            if (!_model.CheckTag(ItemTags.NotQuickAddableToQuickSlot))
            {
                _model.AddTag(ItemTags.NotQuickAddableToQuickSlot);
            }

            if (!_model.CheckTag(ItemTags.DontDisplayPvpMarks))
            {
                _model.AddTag(ItemTags.DontDisplayPvpMarks);
            }
            
            _item.Model = _model;
            _timeLeft = _model.Expire;
            _lifetime = _model.Lifetime;

            if (_timeLeft > 0)
            {
                // DecreaseTime decrements before it reads the value, so this extra unit makes the
                // first tick land on the model's own Expire value.
                _timeLeft++;

                if (_tickCoroutine == null)
                {
                    _tickCoroutine = StartCoroutine(CoroutineUtils.CreateTimer(DecreaseTime));
                }

                _shadowImg.gameObject.SetActive(true);
            }
            else
            {
                if (_tickCoroutine != null)
                {
                    StopCoroutine(_tickCoroutine);
                    _tickCoroutine = null;
                }

                _shadowImg.gameObject.SetActive(false);
            }
        }

        private void DecreaseTime()
        {
            _timeLeft--;

            if (_lifetime > 0f && _timeLeft > 0)
            {
                // The fill grows as time runs out: with a Lifetime of 20 and 5 left, it is 1 -
                // 5/20 = 0.75.
                _shadowImg.fillAmount = 1f - _timeLeft / _lifetime;
            }

            if (_timeLeft <= 0)
            {
                OnItemExpired?.Invoke();
            }
        }
    }
}
