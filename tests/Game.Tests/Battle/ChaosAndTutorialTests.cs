using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Start;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Battle
{
    public class ChaosAndTutorialTests : BattleTest
    {
        /// <summary>
        /// Counts logged requests to the path whose query field t equals the given value; a request
        /// with no t field gives null there and so never matches.
        /// </summary>
        private int Requests(string path, string t) => Server.Requests.Count(r => r.Path == path && r.Query.GetValueOrDefault("t") == t);

        /// <summary>
        /// Unlike Text, takes a full scene path rather than one under the field, and gives null
        /// when the object or its text component is missing.
        /// </summary>
        private static string Shows(string path) => EngineLoop.FindPath(path)?.GetComponent<TMP_Text>()?.text;

        private void SignInAs(string state)
        {
            var player = Path.Combine(DataDir, "players", "hero.xml");
            // Replacing the quoted MainObject state in the saved player decides where sign-in
            // lands; passing MainObject leaves the file as it is.
            File.WriteAllText(player, File.ReadAllText(player).Replace("\"MainObject\"", $"\"{state}\""));
            StartProgram();
            SignIn("hero", "hero123");
        }

        [Fact]
        public void BattleChaosShowsItsInfoJoinsPollsTheStartEveryTenSecondsAndTheCloseButtonLeavesTheBuilding()
        {
            SignInAs("battlechaosBuildingObject");
            const string Window = "UI/regularContainer/BattleChaos(Clone)/";
            RunUntil(() => Shows(Window + "titleField") == "Battle Chaos");
            Assert.Equal("The last one standing wins.", Shows(Window + "rulesTextField"));
            Assert.Equal(1, Requests("xml/battlechaos.php", "info"));

            Command($"click {Window}toBattleButton");
            RunUntil(() => Requests("xml/battlechaos.php", "start") == 1);
            Assert.Equal(1, Requests("xml/battlechaos.php", "join"));
            Assert.NotNull(EngineLoop.FindPath(Window + "awaitRoot"));
            // 260 frames of 0.05 make 13 seconds, past the ten seconds between polls that the
            // test's name gives, so a second start request is due.
            Frames(260, 0.05f);
            RunUntil(() => Requests("xml/battlechaos.php", "start") == 2);

            Command($"click {Window}closeButton");
            RunUntil(() => State == GameStates.MainSquare);
            Assert.True(Requested("exit.php?mode=xml"));
        }

        [Fact]
        public void BattleChaosWhoseInfoFailsShowsTheConnectionErrorClosesAndLetsGoOfThePreloader()
        {
            // With the script gone from the data's www folder at the request's path, the info
            // request fails.
            File.Delete(Path.Combine(DataDir, "www", "xml", "battlechaos.php"));
            SignInAs("battlechaosBuildingObject");
            RunUntil(() => Requests("xml/battlechaos.php", "info") == 1);
            // The preloader counts as let go once the blocker's canvas group stops blocking
            // raycasts.
            RunUntil(() => EngineLoop.FindPath("UI/regularContainer/BattleChaos(Clone)") == null
                && !EngineLoop.FindPath("UiBlocker/blockerCanvasGroup").GetComponent<CanvasGroup>().blocksRaycasts);
            Assert.NotNull(EngineLoop.FindPath("UI/overlayContainer/ErrorMessageDisplay(Clone)"));
        }

        [Fact]
        public void ADestroyedChaosLauncherNoLongerOpensTheWindowWhenTheStateComes()
        {
            SignInAs("MainObject");
            RunUntil(() => State == GameStates.MainSquare);
            // With the launcher destroyed first, nothing that opens the window is left when the
            // state turns to Chaos.
            Object.DestroyImmediate(EngineLoop.FindPath("BattleChaos"));
            var player = Path.Combine(DataDir, "players", "hero.xml");
            File.WriteAllText(player, File.ReadAllText(player).Replace("\"MainObject\"", "\"battlechaosBuildingObject\""));
            // Asks the program to read the rewritten state now, so the model reaches Chaos without
            // a new sign-in.
            Ask<IGameStateChangeChecker>().CheckGameStateChange();
            RunUntil(() => State == GameStates.Chaos);
            // Ten frames give a launcher time to react; the window must still be absent
            // afterwards.
            Frames(10);
            Assert.Null(EngineLoop.FindPath("UI/regularContainer/BattleChaos(Clone)"));
        }

        [Fact]
        public void TheTutorialPlaysItsOfflineFieldFromItsXmlToTheEndAndPostsTheResult()
        {
            SignInAs("MainObject");
            RunUntil(() => State == GameStates.MainSquare);
            // As its launcher opens it when the game state is TutorialBattle.
            Ask<IUiManager>().OpenArbitraryUi(Uis.BattleTutorial);
            const string Window = "UI/regularContainer/BattleTutorial(Clone)/";
            RunUntil(() => EngineLoop.FindPath(Window + "toBattleButton") != null);
            Frames(2);
            Command($"click {Window}toBattleButton");
            RunUntil(() => At("cellsContainer/Cell_6_6") != null);
            Assert.True(Requested("xml/training/battle_training_race_2.xml"));
            RunUntil(() => Shown("BattleTutorialMessageDisplay") == "Welcome, hero! Swap two chips to make a row of three.");
            Command("click UI/overlayContainer/BattleTutorialMessageDisplay(Clone)/buttonLabel");

            Frames(20);

            // The steps allow one swap only: a cell outside it is not picked, so (2,1) is picked, not swapped with (1,1).
            var before = Chips();
            Swap("Cell_1_1", "Cell_2_1");
            Frames(50);
            Assert.Equal(before, Chips());
            // With (2,1) picked, clicking (2,2) makes the one swap the steps allow; the battle
            // then runs until Rat's health shows 0.
            Command($"click {Field}cellsContainer/Cell_2_2");
            RunUntil(() => Text("rightForeView/healthPointsField") == "0");
            // The result goes to tryxml.php as the form field training=end, and only afterwards
            // does the field close.
            RunUntil(() => Server.Requests.Any(r => r.Path == "xml/tryxml.php" && r.Form.GetValueOrDefault("training") == "end"), 20);
            RunUntil(() => At("cellsContainer") == null);
        }
    }
}
