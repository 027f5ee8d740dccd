/*
 * Connects one item slot to the temp-effect item-info manager. Outside touch mode, pointer enter
 * shows a hover hint and pointer exit closes it. In every mode the hint closes whenever any UI
 * opens or closes, and when the application loses focus or pauses. Both show paths require the
 * item's model to exist and be fully loaded, so a slot with partial data shows nothing.
 */
using ZenbeRix.Common.Universal;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemInfoInvoker : MonoBehaviour
    {
        [SerializeField] private PointerEventsDispatcher _pointerEventsDispatcher;
        [SerializeField] private AbstractItem _item;

        void Start()
        {
            if (!ApplicationConfig.IsTouchMode)
            {
                _pointerEventsDispatcher.OnEnter.AddListener(ShowInfoHint);
                _pointerEventsDispatcher.OnExit.AddListener(HideInfoHint);
            }
            // Subscribed in every mode, unlike the pointer events above.
            Shortcuts.UIManager.OnUiOpen += HideInfoHint;
            Shortcuts.UIManager.OnUiClose += HideInfoHint;
        }

        /// <summary>
        /// Unsubscribes under the same IsTouchMode check as Start, so the removals match the
        /// additions only if that setting has not changed in between.
        /// </summary>
        private void OnDestroy()
        {
            if (!ApplicationConfig.IsTouchMode)
            {
                _pointerEventsDispatcher.OnEnter.RemoveListener(ShowInfoHint);
                _pointerEventsDispatcher.OnExit.RemoveListener(HideInfoHint);
            }
            Shortcuts.UIManager.OnUiOpen -= HideInfoHint;
            Shortcuts.UIManager.OnUiClose -= HideInfoHint;
        }

        /// <summary>
        /// Opens the full window rather than the hint. ShowWindow closes any open instance first.
        /// </summary>
        public void ShowInfoUi()
        {
            var model = _item.Model;
            if (model != null && model.IsFullDataSet)
            {
                Shortcuts.TempEffectItemInfoManager.ShowWindow(_item as IItem);
            }
        }

        private void HideInfoUi()
        {
            Shortcuts.TempEffectItemInfoManager.CloseWindow();
        }

        private void ShowInfoHint()
        {
            var model = _item.Model;
            if (model != null && model.IsFullDataSet)
            {
                Shortcuts.TempEffectItemInfoManager.ShowHint(_item as IItem);
            }
        }

        private void HideInfoHint()
        {
            Shortcuts.TempEffectItemInfoManager.CloseHint();
        }

        /// <summary>
        /// This overload matches the UI manager's open and close events. The Uis argument is
        /// ignored, so any UI change closes the hint.
        /// </summary>
        private void HideInfoHint(Uis _)
        {
            Shortcuts.TempEffectItemInfoManager.CloseHint();
        }

        void OnApplicationFocus(bool hasFocus)
        {
            if (!hasFocus)
            {
                HideInfoHint();
            }
        }

        void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                HideInfoHint();
            }
        }
    }
}
