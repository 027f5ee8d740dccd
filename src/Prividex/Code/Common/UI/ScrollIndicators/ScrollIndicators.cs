/*
 * Shows up and down arrows over a vertical scroll view, and lets their buttons animate the scroll
 * to the top or bottom. Start hides both arrows, gets a tweener from MainConvergence, and
 * subscribes to scroll changes and both buttons. It then waits one frame before the first refresh.
 * Every scroll change reruns UpdateIndicators, which shows arrows only when the content is taller
 * than the viewport. Both button handlers share one tween field, so a new press kills any running
 * scroll animation first.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Common.UI.ScrollIndicators
{
    internal class ScrollIndicators : MonoBehaviour
    {
        [SerializeField] private GameObject upIndicator;

        [SerializeField] private GameObject downIndicator;

        [SerializeField] private Button upButton;

        [SerializeField] private Button downButton;

        [SerializeField] private RectTransform viewport;

        [SerializeField] private MyScrollRect scrollRect;

        private ITweener tweener;

        private ITween tween;

        private IEnumerator Start()
        {
            this.upIndicator.SetActive(false);
            this.downIndicator.SetActive(false);
            this.tweener = MainConvergence.Ask<ITweener>();
            this.scrollRect.onValueChanged.AddListener(this.HandleValueChange);
            this.upButton.onClick.AddListener(this.HandleUpButtonTrigger);
            this.downButton.onClick.AddListener(this.HandleDownButtonTrigger);
            // The first check waits one frame, so it reads the rect sizes as they stand after that
            // frame rather than during Start.
            yield return null;
            this.UpdateIndicators();
        }

        private void HandleValueChange(Vector2 newValue)
        {
            UpdateIndicators();
        }

        private void UpdateIndicators()
        {
            if (scrollRect.content.rect.height > viewport.rect.height)
            {
                // Position 1 is the top and 0 is the bottom, and the 0.01 margins hide an arrow
                // near its end; at 0.995 only the down arrow shows.
                upIndicator.SetActive(scrollRect.verticalNormalizedPosition < 0.99f);
                downIndicator.SetActive(scrollRect.verticalNormalizedPosition > 0.01f);
            }
            else
            {
                upIndicator.SetActive(false);
                downIndicator.SetActive(false);
            }
        }

        private void HandleDownButtonTrigger()
        {
            tween?.Kill();
            // Animates to 0, the bottom, over a duration of 0.25 with an out-sine ease. Clearing
            // the field on completion leaves the next press nothing to kill.
            tween = this.tweener.TweenAnythingTo(() => scrollRect.verticalNormalizedPosition, value => scrollRect.verticalNormalizedPosition = value, 0, 0.25f);
            tween.SetEase(TweenerEasing.OutSine);
            tween.OnComplete(() => tween = null);

        }

        private void HandleUpButtonTrigger()
        {
            tween?.Kill();
            tween = this.tweener.TweenAnythingTo(() => scrollRect.verticalNormalizedPosition, value => scrollRect.verticalNormalizedPosition = value, 1, 0.25f);
            tween.SetEase(TweenerEasing.OutSine);
            tween.OnComplete(() => tween = null);
        }
    }
}
