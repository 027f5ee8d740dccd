/*
 * Keeps a scroll view pinned to its bottom while content grows, but only if the view was already
 * at the bottom or the content fit inside the viewport. Scroll changes recompute that pinned flag,
 * and a per-frame callback from the update registry snaps to the bottom whenever the content
 * height changes while pinned.
 */
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace com.rensavik.Unity.UI.Autoscroll
{
    class Autoscroll : ConvergedMonoBehaviour
    {
        [SerializeField] ScrollRect scrollRect;

        bool isVerticalAutoscrollOn;
        float lastVerticalContentAmount;
        RectTransform scrollContent;
        RectTransform scrollViewport;



        void Start()
        {
            scrollContent = scrollRect.content;
            scrollViewport = scrollRect.viewport;

            UpdateAutoscroll();

            // Baseline height, so the first frame snaps only if the height actually changes.
            lastVerticalContentAmount = scrollRect.content.rect.height;

            scrollRect.onValueChanged.AddListener(HandleValueChange);

            Convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
        }

        void UpdateAutoscroll()
        {
            var contentRect = scrollContent.rect;
            // Pinned at the very bottom (y below 0.001), or when content fits: height 300 in a 500
            // viewport stays pinned anywhere.
            isVerticalAutoscrollOn = (scrollRect.normalizedPosition.y < 0.001f) || (contentRect.height < scrollViewport.rect.height) || (contentRect.height == 0);
        }

        void HandleValueChange(Vector2 value)
        {
            UpdateAutoscroll();
        }

        void MyUpdate()
        {
            var curContentAmount = scrollRect.content.rect.height;
            if (System.Math.Abs(curContentAmount - lastVerticalContentAmount) > float.Epsilon)
            {
                if (isVerticalAutoscrollOn)
                {
                    scrollRect.verticalNormalizedPosition = 0f;
                }
                lastVerticalContentAmount = curContentAmount;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Null-conditionals let teardown proceed without a Convergence or registry.
            Convergence?.Ask<IMyUpdateRegistry>()?.UnregisterUpdateFunction(MyUpdate);
        }
    }
}
