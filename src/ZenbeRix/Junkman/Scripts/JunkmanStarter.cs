using UnityEngine;

using ZenbeRix.Common.Universal;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace ZenbeRix.Junkman.Scripts
{
    /// <summary>
    /// Opens the junkman's window when the game enters his state (autobuyBuildingObject) and closes it when it leaves,
    /// as LuckyWheelStarter does for the wheel.
    /// </summary>
    public class JunkmanStarter : MonoBehaviour
    {
        private void Start()
        {
            Shortcuts.GameStateChangeNotifier.AddStateComeListener(GameStates.AutoTrade, OpenJunkman);
            Shortcuts.GameStateChangeNotifier.AddStateGoneListener(GameStates.AutoTrade, CloseJunkman);
        }

        private void OnDestroy()
        {
            Shortcuts.GameStateChangeNotifier.RemoveStateComeListener(GameStates.AutoTrade, OpenJunkman);
            Shortcuts.GameStateChangeNotifier.RemoveStateGoneListener(GameStates.AutoTrade, CloseJunkman);
        }

        private void OpenJunkman()
        {
            Shortcuts.UIManager.OpenArbitraryUi(Uis.Junkman);
        }

        private void CloseJunkman()
        {
            Shortcuts.UIManager.CloseUiInstancesByType(Uis.Junkman);
        }
    }
}
