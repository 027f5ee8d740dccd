/*
 * Registers itself with Shortcuts on Awake. Afterwards it opens the lucky wheel UI when the
 * LuckyWheels game state comes and closes it when that state goes, and it removes both listeners
 * when destroyed.
 */
using UnityEngine;

using ZenbeRix.Common.Universal;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelStarter : MonoBehaviour
    {
        void Awake()
        {
            Shortcuts.Register(this);
        }

        private void Start()
        {
            Shortcuts.GameStateChangeNotifier.AddStateComeListener(GameStates.LuckyWheels, OpenLuckyWheel);
            Shortcuts.GameStateChangeNotifier.AddStateGoneListener(GameStates.LuckyWheels, CloseLuckyWheel);
        }

        private void OnDestroy()
        {
            // Removing both listeners stops the notifier from calling into a destroyed object.
            Shortcuts.GameStateChangeNotifier.RemoveStateComeListener(GameStates.LuckyWheels, OpenLuckyWheel);
            Shortcuts.GameStateChangeNotifier.RemoveStateGoneListener(GameStates.LuckyWheels, CloseLuckyWheel);
        }

        private void OpenLuckyWheel()
        {
            Shortcuts.UIManager.OpenArbitraryUi(Uis.LuckyWheel);
        }

        private void CloseLuckyWheel()
        {
            // Closes every open instance of the lucky wheel UI, not just one.
            Shortcuts.UIManager.CloseUiInstancesByType(Uis.LuckyWheel);
        }
    }
}
