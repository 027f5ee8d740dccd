/*
 * Opens the group raid main window after a game state change when the game model's raw XML holds a
 * group_init parameter that is set and not "0". Start subscribes the handler to the state change
 * notifier. Each notification repeats the XML lookup unless the window is already open.
 */
using System.Linq;
using ZenbeRix.Common;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace ZenbeRix.GroupRaid.Scripts
{
    public class GroupRaidsStarter
        : MonoBehaviour
    {
        #region Lifecycle

        private void Start()
        {
            Shortcuts.GameStateChangeNotifier.OnGameStateChange += OnGameStateChange;
        }

        #endregion

        #region Logic

        private void OnGameStateChange(GameStates stateWas, GameStates stateNow)
        {
            // Returning early here keeps repeated state changes from opening the window again.
            if (Shortcuts.UIManager.IsUiTypeOpen(Uis.GroupRaidMainWindow))
            {
                return;
            }

            // Walks root, left_frame, fv and the param children with null-conditional steps. Any
            // missing node leaves paramsList null, and nothing opens.
            var paramsList = Shortcuts.GameModelProvider.GetGameModel().RawData
                ?.Root
                ?.Element("left_frame")
                ?.Element("fv")
                ?.Elements("param")
                .ToList();

            var groupInitElement = paramsList?.Find(element => element?.Element("name")?.Value == "group_init");

            var groupStatus = groupInitElement?.Element("value")?.Value;

            // Any value except missing, empty or "0" opens the window. For example, "1" or "3"
            // both open it.
            if (!string.IsNullOrEmpty(groupStatus) && groupStatus != "0")
            {
                Shortcuts.UIManager.OpenArbitraryUi(Uis.GroupRaidMainWindow);
            }
        }

        #endregion
    }
}
