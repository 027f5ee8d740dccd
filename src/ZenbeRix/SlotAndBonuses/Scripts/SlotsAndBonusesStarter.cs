using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine.Networking;

namespace ZenbeRix.SlotAndBonuses.Scripts
{
    /// <summary>
    /// Opens the slots and daily bonuses window on its first tab when the game enters the slots (the HUD's slots link),
    /// handing it the building's params (its exit link among them), and closes it when the game leaves them.
    /// </summary>
    public class SlotsAndBonusesStarter : ConvergedMonoBehaviour
    {
        private IUiManager uiManager;
        private IGameStateChangeNotifier notifier;

        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
            notifier = Convergence.Ask<IGameStateChangeNotifier>();
            notifier.AddStateComeListener(GameStates.SlotsGame, ShowWindow);
            notifier.AddStateGoneListener(GameStates.SlotsGame, CloseWindow);
        }

        protected override void OnDestroy()
        {
            notifier?.RemoveStateComeListener(GameStates.SlotsGame, ShowWindow);
            notifier?.RemoveStateGoneListener(GameStates.SlotsGame, CloseWindow);
            base.OnDestroy();
        }

        private void ShowWindow()
        {
            var window = uiManager.OpenArbitraryUi(Uis.SlotsAndDailyBonuses).GetComponent<SlotsAndBonusesCompound>();
            window.StarterTab = SlotsAndBonusesCompound.Tabs.Slot;
            window.Vars = Convergence.Ask<IGameModelProvider>().GetGameModel().RawData.Root.Element("left_frame")?.Element("fv")?
                .Elements("param").ToDictionary(param => param.Element("name").Value, param => UnityWebRequest.UnEscapeURL(param.Element("value").Value));
        }

        private void CloseWindow() => uiManager.CloseUiInstancesByType(Uis.SlotsAndDailyBonuses);
    }
}
