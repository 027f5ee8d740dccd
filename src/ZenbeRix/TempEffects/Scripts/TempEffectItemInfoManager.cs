/*
 * Registers itself as the shared item-info service and drives two displays: a hover hint on a
 * single panel it owns, and a separate info window opened through the UI manager. ShowHint stores
 * the item, waits 0.25 seconds, runs the inner panel in Hint mode, activates and fades in the root
 * and starts following the pointer. CloseHint cancels whatever has not happened yet and fades out,
 * deactivating the root when the fade completes. isOn records that a hint was requested, and
 * isItemInfoRunning records that the delayed call actually ran. CheckAvailable rechecks both
 * displays against the current items.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common;
using Prividex.Code.Modules.Tweener.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using UnityEngine;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemInfoManager : MonoBehaviour, ITempEffectItemInfoManager
    {
        [SerializeField] private TempEffectItemInfoInner itemInfo;
        [SerializeField] private GameObject itemInfoRoot;
        [SerializeField] private RectTransform itemInfoRectTransform;
        [SerializeField] private CanvasGroup canvasGroup;

        private ITween fadeInTween;
        private ITween fadeOutTween;
        /// <summary>
        /// Holds the pending 0.25-second delay before the hint appears. CloseHint kills it, so a
        /// slot left quickly never shows its hint.
        /// </summary>
        private ITween fadeInWait;

        private bool isOn;

        /// <summary>
        /// Needed to make specific patches in GameObject state Change
        /// </summary>
        private bool isItemInfoRunning;

        void Awake()
        {
            Shortcuts.Register(this);
            // The hint root starts hidden and is shown only from the delayed call in ShowHint.
            itemInfoRoot.SetActive(false);
        }

        void OnDestroy()
        {
            Shortcuts.UnRegister(this);
        }


                   /// <summary>
        /// Checks if all items currently exist in the vest and inside a bag.
        /// If they don't - hides hint or closes UI
        /// </summary>
        /// <param name="availableModels"></param>
        public void CheckAvailable(List<IItemModel> availableModels)
        {
            // An inactive slot closes the hint. If the slot now holds a model with a different id,
            // the hint is closed and reopened for the same slot, restarting the delay with the new
            // model.
            if (_hintItem != null)
            {
                if (!_hintItem.GameObject.activeSelf)
                {
                    CloseHint();
                }
                else if (_hintItemId != _hintItem.Model.Id)
                {
                    var hintItem = _hintItem; //CloseHint nulls hintItem, so we get it into a temp var for a while
                    CloseHint();
                    ShowHint(hintItem);
                }
            }

            if (_uiItem != null)
            {
                // The window closes when no available model carries the stored id, including when
                // the list is empty.
                if (!availableModels.Any(model => model.Id == _uiItemId))
                {
                    CloseWindow();
                }
            }
        }
        
        private IItem _hintItem;
        /// <summary>
        /// This id is captured in ShowHint and compared in CheckAvailable with the slot's current
        /// model id to detect a swapped item. It is zero when no hint is set.
        /// </summary>
        private long _hintItemId;

        public void ShowHint(IItem item)
        {
            // A hint already on is closed first, as CloseHint clears these fields.
            if (isOn)
            {
                CloseHint();
            }
            _hintItem = item;
            _hintItemId = item.Model.Id;
            
            fadeInWait = Shortcuts.Tweener.DelayedCall(0.25f,
                () =>
                {
                    // A fade-out still running from an earlier close is finished and dropped
                    // before the panel is filled and the root reactivated, so it does not keep
                    // lowering alpha on the new hint.
                    fadeOutTween?.Complete();
                    fadeOutTween = null;

                    itemInfo.Run(new ItemInfoContext
                    {
                        ItemModel = _hintItem.Model
                    }, new List<IAbstractUiContext>(), ItemInfoModes.Hint);

                    // Set only here, so a hint closed during the delay leaves the root and inner
                    // panel alone in the fade-out callback.
                    isItemInfoRunning = true;
                    itemInfoRoot.SetActive(true);

                    fadeInTween = Shortcuts.Tweener.TweenCanvasGroupAlphaTo(canvasGroup, 1f, 0.25f);
                    StartCoroutine(FollowMouse());
                }
            );
            // Set before the delay ends, so a CloseHint during the wait still kills the delayed
            // call.
            isOn = true;
        }

        public void CloseHint()
        {
            if (isOn)
            {
                _hintItem = null;
                _hintItemId = 0;
                fadeInWait?.Kill();
                fadeInTween?.Kill();
                fadeInTween = null;

                fadeOutTween = Shortcuts.Tweener.TweenCanvasGroupAlphaTo(canvasGroup, 0f, 0.25f);
                fadeOutTween.OnComplete(() =>
                {
                    // Stops FollowMouse together with any other coroutine on this component.
                    StopAllCoroutines();

                    if (isItemInfoRunning)
                    {
                        // Clear stops the inner panel's expiry refresh before its root is
                        // deactivated.
                        itemInfo.Clear();

                        itemInfoRoot.SetActive(false);
                        isItemInfoRunning = false;
                    }
                });

                isOn = false;
            }
        }

        /// <summary>
        /// Each frame moves the panel to the pointer, treating it as extending right and down by
        /// its scaled size. On a 1920-wide screen, pointer x 1800 with width 300 and scale 1 gives
        /// overflow.x 180, so x becomes 1620 and the right edge meets the screen edge. Pointer y
        /// 100 with height 250 gives overflow.y 150, so y becomes 250.
        /// </summary>
        private IEnumerator FollowMouse()
        {
            while (true)
            {
                var lossyScale = itemInfoRectTransform.lossyScale;
                var newPosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
                var itemInfoRect = itemInfoRectTransform.rect;
                var overflow = new Vector2Int(
                    (int) (newPosition.x + itemInfoRect.width * lossyScale.x - Screen.width),
                    (int) -(newPosition.y - itemInfoRect.height * lossyScale.y)
                );
                if (overflow.x > 0)
                {
                    newPosition.x -= overflow.x;
                }

                if (overflow.y > 0)
                {
                    newPosition.y += overflow.y;
                }

                // After the upward shift, y is clamped to the screen height, so a panel taller
                // than the screen stays pinned at the top.
                if (newPosition.y > Screen.height)
                {
                    newPosition.y = Screen.height;
                }


                itemInfoRectTransform.anchoredPosition = newPosition;
                yield return null;
            }
        }

        private IItem _uiItem;
        private long _uiItemId;

        public void ShowWindow(IItem item)
        {
            _uiItem = item;
            _uiItemId = item.Model.Id;

            // Any open instance is closed first, so only one window shows, for the newest item.
            Shortcuts.UIManager.CloseUiInstancesByType(Uis.TempItemInfoUi);
            
            var instance = Shortcuts.UIManager.OpenArbitraryUi(Uis.TempItemInfoUi);
            // The window instance must carry TemEffectItemInfoUIBindings. Its Inner panel is
            // filled in UI mode, which allows the actions button.
            var bindings = instance.GetComponent<TemEffectItemInfoUIBindings>();
            var itemInfoInner = bindings.Inner;

            itemInfoInner.Run(new ItemInfoContext
            {
                ItemModel = _uiItem.Model
            }, new List<IAbstractUiContext>(), ItemInfoModes.UI);
        }

        /// <summary>
        /// Clears the stored item so CheckAvailable stops checking it, then closes both the
        /// temp-effect window and the ItemInfo UI type.
        /// </summary>
        public void CloseWindow()
        {
            _uiItem = null;
            _uiItemId = 0;
            Shortcuts.UIManager.CloseUiInstancesByType(Uis.TempItemInfoUi);
            Shortcuts.UIManager.CloseUiInstancesByType(Uis.ItemInfo);
        }
    }
}
