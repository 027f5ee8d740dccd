/*
 * Checks how the game model's state follows the server's data after sign-in. Before StartProgram,
 * tests rewrite files in the per-test data copy so the server answers differently: an empty chips
 * list, an unknown main object, a broken player file, or dropped sessions. State changes are
 * observed through a registered responder that records each pair, through a listener for one
 * target state, and through the model's GameState.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Start;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Login
{
    public class GameStateTests : LoginTest
    {
        /// <summary>
        /// Records each (previous, new) state pair in call order so a test can compare the whole
        /// sequence at once.
        /// </summary>
        private class Responder : IGameStateChangeResponder
        {
            public readonly List<(GameStates, GameStates)> Changes = new List<(GameStates, GameStates)>();
            public void RespondToGameStateChange(GameStates stateWas, GameStates newGameState) => Changes.Add((stateWas, newGameState));
        }

        private static IGameModel Model => Ask<IGameModelProvider>().GetGameModel();

        private string PlayerFile => Path.Combine(DataDir, "players", "hero.xml");

        private void SignInAsHero(GameStates until)
        {
            SignIn("hero", "hero123");
            RunUntil(() => Model.GameState == until);
        }

        [Fact]
        public void AfterSignInTheTopDataFillsTheModelAndTheMainDataStateIsReported()
        {
            StartProgram();
            var responder = new Responder();
            // Registered before sign-in so that it also sees the very first change, from Unset.
            Boot.Registry.Register(responder);
            var came = 0;
            Ask<IGameStateChangeNotifier>().AddStateComeListener(GameStates.MainSquare, () => came++);
            SignInAsHero(GameStates.MainSquare);
            Assert.Equal((Server.Url + "shop.php?mode=xml", "localization.xml", "en"), (Model.ShopLink, Model.LocalizationLink, Model.Language));
            Assert.Equal("Continue", Ask<IRawLocalizationDataProvider>().GetLocalizedString("buttons.follow"));
            // Exactly one change is expected, straight from Unset to MainSquare, with no state in
            // between.
            Assert.Equal(new[] { (GameStates.Unset, GameStates.MainSquare) }, responder.Changes);
            Assert.Equal(1, came);
        }

        [Fact]
        public void AnEmptyChipsListInTheTopDataStillLetsTheGameStart()
        {
            var top = Path.Combine(DataDir, "top.xml");
            // The regex keeps the chipsUrl name and the opening value tag ($1), and replaces the
            // value up to the next '<' with an escaped empty chips element.
            File.WriteAllText(top, Regex.Replace(File.ReadAllText(top), "(<name>chipsUrl</name><value>)[^<]*", "$1&lt;chips/&gt;"));
            StartProgram();
            SignInAsHero(GameStates.MainSquare);
        }

        [Fact]
        public void AnUnknownStateShowsTheComingSoonTextAndThenLeavesThroughTheExitLink()
        {
            // Swapping MainObject for a name the game does not know makes the state resolve to
            // Unknown.
            File.WriteAllText(PlayerFile, File.ReadAllText(PlayerFile).Replace("MainObject", "wonderlandObject"));
            StartProgram();
            SignInAsHero(GameStates.Unknown);
            RunUntil(() => Shown("ErrorDisplay") == "Coming soon!");
            Command("click UI/overlayContainer/ErrorDisplay(Clone)/buttonLabel");
            RunUntil(() => Model.GameState == GameStates.MainSquare);
            Assert.True(Requested("exit.php?mode=xml"));
        }

        [Fact]
        public void AMainDataErrorShowsAMessageAndClosingItReadsAgain()
        {
            var player = File.ReadAllText(PlayerFile);
            // The player file keeps only the agreed flag, so the main-data read fails after
            // sign-in.
            File.WriteAllText(PlayerFile, "<player agreed=\"1\"/>");
            StartProgram();
            SignIn("hero", "hero123");
            // The map client's load of the same data fails too, and its error is reported as a bug: both messages show.
            RunUntil(() => EngineLoop.Dump().Contains("messageTextField  \"Could not reach the server: ") && Message("An error happened. Restart the application, please."));
            // The data is repaired before the messages are closed, so the read that follows finds
            // the bank object.
            File.WriteAllText(PlayerFile, player.Replace("MainObject", "bankBuildingObject"));
            Command("click UI/overlayContainer/MessageDisplay(Clone)/buttonLabel");
            // After the first close exactly one MessageDisplay is left in the dump; closing that
            // one leads to the read that reaches Bank.
            RunUntil(() => EngineLoop.Dump().Split('\n').Count(line => line.EndsWith("MessageDisplay(Clone)")) == 1);
            Command("click UI/overlayContainer/MessageDisplay(Clone)/buttonLabel");
            RunUntil(() => Model.GameState == GameStates.Bank);
        }

        [Fact]
        public void AnExpiredSessionLogsOutToTheSignInScreen()
        {
            StartProgram();
            SignInAsHero(GameStates.MainSquare);
            // With the server's sessions dropped, the explicit state check logs the player out to
            // the sign-in form and resets the state to None.
            Server.DropSessions();
            Ask<IGameStateChangeChecker>().CheckGameStateChange();
            RunUntil(() => EngineLoop.FindPath(Form + "signInButton") != null);
            Assert.Equal(GameStates.None, Model.GameState);
            SignInAsHero(GameStates.MainSquare);
        }
    }
}
