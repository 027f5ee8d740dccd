/*
 * Tests the training window by starting the player in the training state. The player's server file
 * is edited before the program starts, so sign-in lands in the training battle with the window
 * open. The test checks the race art, the chat hidden by scaling, and that finishing posts the end
 * of training and returns to the main square.
 */
using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Windows
{
    /// <summary>The training window, opened in the training state (CombatTryObject).</summary>
    public class TrainingTests : LoginTest
    {
        private const string Window = "UI/regularContainer/Training(Clone)/";
        private const string Chat = "UI/chatContainer/ChatAndListOfPlayers(Clone)";

        /// <summary>
        /// Current game state read from the registry's model provider.
        /// </summary>
        private static GameStates State => Ask<IGameModelProvider>().GetGameModel().GameState;

        private void SignInInTraining()
        {
            // Rewriting the state in the player's file must happen before StartProgram, because
            // sign-in reads it; CombatTryObject here becomes EvolutionTrainingBattle in the
            // client.
            var file = Path.Combine(DataDir, "players", "hero.xml");
            File.WriteAllText(file, File.ReadAllText(file).Replace("state=\"MainObject\"", "state=\"CombatTryObject\""));
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.EvolutionTrainingBattle && EngineLoop.FindPath(Window + "finishButton") != null);
        }

        [Fact]
        public void TheTrainingShowsTheRacesArtHidesTheChatAndItsEndLeadsBackToTheMainSquare()
        {
            SignInInTraining();
            Assert.NotNull(EngineLoop.FindPath(Window + "humanArt"));
            // The dwarf art exists but stays inactive for a human player.
            Assert.False(EngineLoop.FindPath(Window + "dwarfArt").activeSelf);
            // The chat is hidden by scaling it to zero, not by deactivating it; the null check
            // covers the time before the chat exists.
            RunUntil(() => EngineLoop.FindPath(Chat)?.transform.localScale == Vector3.zero);
            Command($"click {Window}finishButton");
            RunUntil(() => State == GameStates.MainSquare);
            RunUntil(() => EngineLoop.FindPath(Chat).transform.localScale == Vector3.one);
            // The finish button is expected to post training=end to xml/tryxml.php.
            Assert.Contains(Server.Requests, r => r.Path == "xml/tryxml.php" && r.Form["training"] == "end");
            RunUntil(() => EngineLoop.FindPath(Window + "finishButton") == null);
        }
    }
}
