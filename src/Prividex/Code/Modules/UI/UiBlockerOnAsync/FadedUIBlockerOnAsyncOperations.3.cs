/*
 * Fades a blocker canvas group in to block input and fades it out to release it. Awake takes the
 * alpha set in the scene as the visible level, then starts hidden and inactive. Each fade first
 * kills the tween held in the shared field, so only one tween drives the alpha at a time.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace Prividex.Code.Modules.UI.UiBlockerOnAsync
{
    public partial class FadedUiBlockerOnAsyncOperations : ConvergedMonoBehaviour
    {
        protected override void Awake()
        {
            base.Awake();

            inactiveAlpha = 0f;
            // Read before the next line zeroes the alpha; swapping the two lines would make
            // activeAlpha 0.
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
            // The object is activated before the tween starts so the fade-in is visible.
            tween = Convergence.Ask<ITweener>().TweenCanvasGroupAlphaTo(blockerCanvasGroup, activeAlpha, 1f);
            tween.SetEase(TweenerEasing.OutExpo);
        }

        private void DisableBlocker()
        {
            tween?.Kill();
            // Raycasts stop at once, so input gets through while the blocker is still fading out.
            blockerCanvasGroup.blocksRaycasts = false;
            tween = Convergence?.Ask<ITweener>()?.TweenCanvasGroupAlphaTo(blockerCanvasGroup, inactiveAlpha, 1f);
            // The object is deactivated only after the fade finishes, so it fades out rather than
            // vanishing.
            tween?.OnComplete(() => blockerCanvasGroup.gameObject.SetActive(false));
        }
    }
}
