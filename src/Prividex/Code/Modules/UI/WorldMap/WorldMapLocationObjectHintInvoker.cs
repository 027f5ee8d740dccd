/*
 * Connects one object icon to the shared icon hint, following the same pattern as the location
 * hint invoker but passing the icon itself. Drag begin and end broadcasts from
 * WorldMapLocationObjectIcon set a flag that blocks pointer and touch show and hide, so the hint
 * keeps its state during a cheat drag. Focus loss and pause still hide it regardless of the flag.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.WorldMap
{
    internal class WorldMapLocationObjectHintInvoker : ConvergedMonoBehaviour, ITouchHintInvokerSlave, IWorldMapIconCheatDragBeginResponder,
        IWorldMapIconCheatDragEndResponder
    {
        [SerializeField] private WorldMapLocationObjectIcon locationObjectIcon;
        [SerializeField] private PointerEventsDispatcher pointerEventsDispatcher;
        private WorldMapLocationObjectIconHint hint;
        /// <summary>
        /// The broadcasts reach all registered responders, so this flag is set during any icon's
        /// drag, not only this icon's.
        /// </summary>
        private bool isCheatDragging;

        private void Start()
        {
            hint = Convergence.Ask<WorldMapLocationObjectIconHint>();
            if (!ApplicationConfig.IsTouchMode)
            {
                pointerEventsDispatcher.OnEnter.AddListener(HandlePointerEnter);
                pointerEventsDispatcher.OnExit.AddListener(HandlePointerExit);
            }
        }

        private void HandlePointerEnter()
        {
            if (!isCheatDragging)
            {
                hint.Show(locationObjectIcon);
            }
        }

        public void ShowTouchHint()
        {
            if (!isCheatDragging)
            {
                hint.Show(locationObjectIcon);
            }
        }

        private void HandlePointerExit()
        {
            if (!isCheatDragging)
            {
                hint.Hide();
            }
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            // Unlike the pointer handlers, this has no drag check.
            if (!hasFocus)
            {
                hint.Hide();
            }
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (pauseStatus)
            {
                hint.Hide();
            }
        }

        public void HideTouchHint()
        {
            if (!isCheatDragging)
            {
                hint.Hide();
            }
        }

        public void RespondToWorldMapIconCheatDragBegin()
        {
            isCheatDragging = true;
        }

        public void RespondToWorldMapIconCheatDragEnd()
        {
            isCheatDragging = false;
        }
    }
}
