/*
 * Shows a blocker overlay that fades in and out by tweening a CanvasGroup's alpha while async work
 * runs. Awake registers the component with MainConvergence, keeps the inspector alpha as the shown
 * value, and then hides the overlay at alpha 0. BlockUI and UnblockUI each kill the running tween
 * before starting a new one of duration 1, so quick toggles fade from wherever alpha currently is.
 * Once OnDestroy has run, both calls return at once.
 */
using System;
using System.Collections;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.UiBlockerOnAsync
{
    public class FadedUiBlockerOnAsyncOperations : AbstractUiBlocker, IUIBlocker, Prividex.Code.Common.Interfaces.UI.IUIBlocker
    {
        [SerializeField] private CanvasGroup blockerCanvasGroup;

        private float inactiveAlpha;
        private float activeAlpha;

        private ITween tween;

        private bool isDestroyed;

        private void Awake()
        {
            MainConvergence.Register(this);

            inactiveAlpha = 0;
            // The authored alpha becomes the shown target; for example, an inspector value of 0.6
            // makes fading in run from 0 to 0.6.
            activeAlpha = blockerCanvasGroup.alpha;

            blockerCanvasGroup.alpha = inactiveAlpha;

            blockerCanvasGroup.gameObject.SetActive(false);
        }

        public override void BlockUI()
        {
            EnableBlocker();
        }

        public override void UnblockUI()
        {
            DisableBlocker();
        }

        private void EnableBlocker()
        {
            if (isDestroyed)
            {
                return;
            }

            // Killing the previous tween first keeps two tweens from writing alpha at the same
            // time.
            tween?.Kill();

            // Raycasts are blocked at once, before the fade finishes, so input stops from the
            // first frame.
            blockerCanvasGroup.blocksRaycasts = true;
            blockerCanvasGroup.gameObject.SetActive(true);
            tween = MainConvergence.Ask<ITweener>().TweenAnythingTo(Getter, Setter, activeAlpha, 1);
            tween.SetEase(TweenerEasing.OutSine);
        }

        private void DisableBlocker()
        {
            if (isDestroyed)
            {
                return;
            }

            tween?.Kill();

            // Input is released immediately while the overlay fades; the object is deactivated
            // only when the fade-out completes.
            blockerCanvasGroup.blocksRaycasts = false;
            tween = MainConvergence.Ask<ITweener>().TweenAnythingTo(Getter, Setter, inactiveAlpha, 1);
            tween.OnComplete(() => { blockerCanvasGroup.gameObject.SetActive(false); });
        }

        /// <summary>
        /// Getter and Setter give the tweener delegate access to the alpha value.
        /// </summary>
        private float Getter() => blockerCanvasGroup.alpha;
        private void Setter(float value) => blockerCanvasGroup.alpha = value;

        private IEnumerator Fade(float targetAlpha, Action onComplete)
        {
            while (true)
            {
                float difference = targetAlpha - blockerCanvasGroup.alpha;
                float absoluteDifference = Math.Abs(difference);

                if (absoluteDifference > float.Epsilon)
                {
                    blockerCanvasGroup.alpha += Mathf.Min(absoluteDifference, 1f * Time.deltaTime) *
                                                Math.Sign(difference);
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            onComplete?.Invoke();
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);

            tween?.Kill();
            tween = null;

            // The flag makes later BlockUI and UnblockUI calls return early instead of touching a
            // destroyed CanvasGroup.
            isDestroyed = true;
        }
    }
}
