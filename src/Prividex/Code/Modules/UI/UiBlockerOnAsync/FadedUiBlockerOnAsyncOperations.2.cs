/*
 * Fades a full-screen blocker in and out through a canvas group. Awake keeps the group's authored
 * alpha as the shown level and starts hidden. BlockUI and UnblockUI each cancel any running tween
 * before fading toward the other level.
 */
using com.rensavik.Unity.Converged;
using Converged;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.UiBlockerOnAsync
{
    public partial class FadedUiBlockerOnAsyncOperations : ConvergedMonoBehaviour
    {
        protected override void Awake()
        {
            base.Awake();
            inactiveAlpha = 0f;
            // Read before the alpha is zeroed, because the authored value is the fade-in target.
            activeAlpha = blockerCanvasGroup.alpha;
            blockerCanvasGroup.alpha = inactiveAlpha;
            blockerCanvasGroup.gameObject.SetActive(false);
        }

        public void BlockUI()
        {
            EnableBlocker();
        }
        
        public void UnblockUI()
        {
            DisableBlocker();
        }

        private void EnableBlocker()
        {
            tween?.Kill();
            blockerCanvasGroup.blocksRaycasts = true;
            blockerCanvasGroup.gameObject.SetActive(true);
            tween = Convergence.Ask<ITweener>().TweenCanvasGroupAlphaTo(blockerCanvasGroup, activeAlpha, 1f);
            tween.SetEase(TweenerEasing.OutCirc);
        }

        private void DisableBlocker()
        {
            tween?.Kill();
            // Input passes through at once, even while the fade-out is still running.
            blockerCanvasGroup.blocksRaycasts = false;
            tween = Convergence?.Ask<ITweener>()?.TweenCanvasGroupAlphaTo(blockerCanvasGroup, inactiveAlpha, 1f);
            // The object is switched off only once the fade finishes. If no tweener is found,
            // nothing fades and the object stays active.
            tween?.OnComplete(() => blockerCanvasGroup.gameObject.SetActive(false));
        }
    }
}
