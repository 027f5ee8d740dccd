/*
 * Starts and stops battle systems as the game moves into or out of the Battle state, turning the
 * game model's raw XML parameters into a battle settings object that other code reads through
 * GetStateData. RespondToGameStateChange is the entry point: startup or shutdown runs only when
 * the stored state crosses the Battle boundary. After that it reports whether battle is active.
 * The settings object is shared state, built fresh on each startup and cleared on shutdown.
 */
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.Utils;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield {
    class BattleSystemsController : ConvergedMonoBehaviour, IGameStateChangeResponder,
        IBattleStartupInstructor, IBattleShutdownInstructor, IBattleGameStateDataProvider, IBattleCheck {

        public event System.Action OnBattleStartupInstruction;
        public event System.Action OnBattleShutdownInstruction;
        public event System.Action<bool> OnBattleStateCheck;

        GameStates currentGameState;
        private BattleGameStateData battleGameStateData;

        public void RespondToGameStateChange(GameStates oldGameState, GameStates newGameState) {
            // The check uses the stored currentGameState rather than oldGameState, so a repeated
            // Battle-to-Battle notification does not restart the battle.
            if (currentGameState == GameStates.Battle && newGameState != GameStates.Battle) {
                this.Trace(LogType.Log, "Shutting down battle.");
                ShutdownBattle();
            } else if (currentGameState != GameStates.Battle && newGameState == GameStates.Battle) {
                this.Trace(LogType.Log, "Starting up battle.");
                StartupBattle();
            }
            // The state check event fires on every call, even when no startup or shutdown
            // happened.
            currentGameState = newGameState;
            OnBattleStateCheck?.Invoke(currentGameState == GameStates.Battle);
        }

        private void StartupBattle() {
            // A new object on each startup means values from an earlier battle never carry over,
            // and parameters absent from the XML keep their defaults.
            battleGameStateData = new BattleGameStateData();
            var gameModelProvider = Convergence.Ask<IGameModelProvider>();
            MyAssert.IsNotNull(gameModelProvider, "BattleSystemsController, StartupBattle, gameModelProvider");
            var gameModel = gameModelProvider.GetGameModel();
            MyAssert.IsNotNull(gameModel, "BattleSystemsController, StartupBattle, gameModel");
            var xDocument = gameModel.RawData;
            MyAssert.IsNotNull(xDocument, "BattleSystemsController, StartupBattle, xDocument");
            // Each param element under root/left_frame/fv is expected to hold a name child and a
            // value child.
            var allParams = xDocument?.Root?.Element("left_frame")?.Element("fv")?.Elements("param").ToList();
            MyAssert.IsNotNull(allParams, "BattleSystemsController, StartupBattle, allParams");
            foreach (var element in allParams) {
                MyAssert.IsNotNull(element, "BattleSystemsController, StartupBattle, element");
                var elementName = element.Element("name")?.Value;
                MyAssert.IsNotNull(elementName, "BattleSystemsController, StartupBattle, elementName");
                var elementValue = element.Element("value")?.Value;
                MyAssert.IsNotNull(elementValue, "BattleSystemsController, StartupBattle, elementValue");
                MyAssert.IsNotNull(battleGameStateData, "BattleSystemsController, StartupBattle, battleGameStateData");
                // Unrecognised names are ignored. If a name appears twice, the later element
                // overwrites the earlier value.
                switch (elementName) {
                    case "contentLnk": battleGameStateData.ContentLink = elementValue;
                        break;
                    case "SpellInfoLnk": battleGameStateData.SpellsInfoLink = elementValue;
                        break;
                    case "SpellIconsPath": battleGameStateData.SpellsIconsPath = elementValue;
                        break;
                    case "ConsumableIconsPath": battleGameStateData.ConsumablesIconsPath = elementValue;
                        break;
                    case "host": battleGameStateData.Host = elementValue;
                        break;
                    // Only the exact text "1" yields true; "true" or "0" both give false.
                    case "april_joke": battleGameStateData.AprilJoke = elementValue == "1";
                        break;
                    // int.Parse throws on non-numeric text such as "12a". That aborts startup
                    // before any startup event or responder is notified.
                    case "user_id": battleGameStateData.UserId = int.Parse(elementValue);
                        break;
                    case "auth_id": battleGameStateData.AuthId = uint.Parse(elementValue);
                        break;
                    case "game_id": battleGameStateData.GameId = int.Parse(elementValue);
                        break;
                    // The parsed number is cast without a range check, so "2" becomes (Races)2
                    // whether or not that value is defined.
                    case "race_id": battleGameStateData.Race = (Races)(int.Parse(elementValue));
                        break;
                    case "protocol": battleGameStateData.WebSocketProtocol = elementValue;
                        break;
                    case "port": 
                        Debug.Log("# Battle Binary Socket port: " + elementValue);
                        battleGameStateData.BinarySocketPort = int.Parse(elementValue);
                        break;
                    case "ws_port": battleGameStateData.WebSocketPort = int.Parse(elementValue);
                        break;
                    case "FieldWidth": battleGameStateData.FieldWidth = int.Parse(elementValue);
                        break;
                    case "FieldHeight": battleGameStateData.FieldHeight = int.Parse(elementValue);
                        break;
                }
            }
            // Event subscribers are notified before the Convergence responders. Both run after
            // every parameter has been applied, so GetStateData already returns the filled object.
            OnBattleStartupInstruction?.Invoke();
            Convergence.AskAll<IBattleStartupResponder>().ForEach(responder => responder.RespondToBattleStartup());
        }

        private void ShutdownBattle() {
            // Cleared before the shutdown event, so shutdown listeners that call GetStateData
            // receive null.
            battleGameStateData = null;
            OnBattleShutdownInstruction?.Invoke();
        }

        /// <summary>
        /// Returns null before the first battle and after shutdown.
        /// </summary>
        public IBattleGameStateData GetStateData() {
            return battleGameStateData;
        }
    }
}
