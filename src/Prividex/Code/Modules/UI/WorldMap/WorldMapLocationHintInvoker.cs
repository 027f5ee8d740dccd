/*
 * Connects one location tile to the shared location hint. With a pointer, enter and exit show and
 * hide the hint. In touch mode the touch hinting system calls ShowTouchHint and HideTouchHint
 * instead. Losing focus or pausing also hides the hint.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.MyInput;
using Prividex.Code.Modules.UI.TouchHinting.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.WorldMap
{
    internal class WorldMapLocationHintInvoker : ConvergedMonoBehaviour, ITouchHintInvokerSlave
    {
        [SerializeField] private WorldMapLocation location;
        [SerializeField] private PointerEventsDispatcher pointerEventsDispatcher;
        private WorldMapLocationHint hint;

        private void Start()
        {
            hint = Convergence.Ask<WorldMapLocationHint>();
            // Listeners are added only in pointer mode, so in touch mode pointer enter and exit
            // never reach the hint.
            if (!ApplicationConfig.IsTouchMode)
            {
                pointerEventsDispatcher.OnEnter.AddListener(HandlePointerEnter);
                pointerEventsDispatcher.OnExit.AddListener(HandlePointerExit);
            }
        }

        private void HandlePointerEnter()
        {
            hint.Show(location.Name, location.Id);
        }

        private void HandlePointerExit()
        {
            hint.Hide();
        }

        private void OnApplicationFocus(bool hasFocus)
        {
            // Hides the shared label whenever the application loses focus.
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

        public void ShowTouchHint()
        {
            hint.Show(location.Name, location.Id);
        }

        public void HideTouchHint()
        {
            hint.Hide();
        }
    }
}
