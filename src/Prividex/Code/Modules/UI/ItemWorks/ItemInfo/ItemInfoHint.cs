/*
 * Shows an item info panel as a tooltip that follows the mouse, and registers with MainConvergence
 * so other code can reach it as the item hint manager. The tweener is fetched in HandleAllReady,
 * so ShowHint and CloseHint depend on that call having run first. ShowHint waits a quarter second,
 * then fills the panel, fades it in and starts the cursor-tracking coroutine. CloseHint cancels a
 * pending fade-in and fades the panel out, clearing it when the fade ends.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoHint : MonoBehaviour, IItemHintManager, IAllReadyHandler
    {
        [SerializeField]
        private ItemInfoInner itemInfo;
        [SerializeField]
        private GameObject itemInfoRoot;
        [SerializeField]
        private RectTransform itemInfoRectTransform;
        [SerializeField]
        private CanvasGroup canvasGroup;

        private ITweener tweener;
        private ITween fadeInTween;
        private ITween fadeOutTween;
        /// <summary>
        /// The delay before the fade-in starts; CloseHint kills it so a hint dismissed within the
        /// quarter second never appears.
        /// </summary>
        private ITween fadeInWait;

        private bool isOn = false;
        /// <summary>
        /// Set only once the delayed call has filled the panel, so the fade-out callback clears
        /// only a panel that was actually filled.
        /// </summary>
        private bool isItemInfoRunning = false;

        private void Awake()
        {
            MainConvergence.Register(this);
            itemInfoRoot.SetActive(false);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        public void HandleAllReady()
        {
            tweener = MainConvergence.Ask<ITweener>();
        }

        public void ShowHint(IItemModel model)
        {
            if (isOn) CloseHint();

            // The clone is shown with IsGhost set to false, and the flag is changed on the clone
            // rather than on the model that was passed in.
            model = model.CloneCurrentShallow();
            model.IsGhost = false;
            
            fadeInWait = tweener.DelayedCall(0.25f, () =>
            {
                // Ends any fade-out still running from the previous CloseHint before the panel is
                // refilled and faded back in.
                fadeOutTween?.Complete();
                fadeOutTween = null;
            
                itemInfo.Run(new ItemInfoContext
                {
                    ItemModel = model
                }, new List<IAbstractUiContext>(), ItemInfoModes.Hint);

                isItemInfoRunning = true;
                itemInfoRoot.SetActive(true);
                fadeInTween = tweener.TweenCanvasGroupAlphaTo(canvasGroup, 1.0f, 0.25f);
                StartCoroutine(FollowMouse());
            });
            isOn = true;
        }

        public void CloseHint()
        {
            if(isOn)
            {
                fadeInWait?.Kill();
                fadeInTween?.Kill();
                fadeInTween = null;

                fadeOutTween = tweener.TweenCanvasGroupAlphaTo(canvasGroup, 0.0f, 0.25f);
                fadeOutTween.OnComplete(() =>
                {
                    StopAllCoroutines();
                    // This is false when CloseHint ran before the delayed fade-in fired, and then
                    // there is nothing to clear.
                    if (isItemInfoRunning)
                    {
                        itemInfo.Clear();
                        itemInfoRoot.SetActive(false);
                        isItemInfoRunning = false;
                    }
                });
                isOn = false;
            }
        }

        private IEnumerator FollowMouse()
        {
            while (true)
            {
                Vector3 lossyScale = itemInfoRectTransform.lossyScale;
                Vector3 newPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
                Rect rect = itemInfoRectTransform.rect;
                // Overflow is how far the panel, laid out to the right of and below the cursor,
                // passes the right and bottom screen edges. Example: cursor at (1800, 100), a
                // 300x200 rect at scale 1, and a screen 1920 wide give x = 2100 - 1920 = 180 and y
                // = -(100 - 200) = 100, so the panel moves to (1620, 200).
                Vector2Int overflow = new Vector2Int{
                    x = (int)((newPosition.x + rect.width * lossyScale.x) - Screen.width),
                    y = -(int)(newPosition.y - rect.height * lossyScale.y)
                };
                
                if (overflow.x > 0)
                {
                    newPosition.x -= overflow.x;
                }
                
                if (overflow.y > 0)
                {
                    newPosition.y += overflow.y;
                }

                // Caps y at the screen height so the upward shift for bottom overflow cannot push
                // the panel above the top of the screen.
                if (newPosition.y > Screen.height)
                {
                    newPosition.y = Screen.height;
                }
                
                itemInfoRectTransform.anchoredPosition = newPosition;
                // Runs once per frame until StopAllCoroutines in the fade-out callback ends it.
                yield return null;
            }
        }
    }
}
