/*
 * Checks the HUD after a real sign-in as hero: the player and location nameplates, the frame's
 * building links, the screen and sound buttons, the links to the main host's pages, and logging
 * out. Each test signs in through SignInAsHero, which waits for the main square and the frame's
 * shop button before any click. Several tests edit the player's data file and then make the game
 * read it again, through the refresh button or the state change checker, to check that the HUD
 * follows the file. Links are checked through the URLs the application recorded as opened.
 */
using System.IO;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Modules.UI.LocationLoadHint;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Hud
{
    public class HudTests : LoginTest
    {
        /// <summary>
        /// Read anew on each call, so a RunUntil condition sees state changes as they happen.
        /// </summary>
        private static GameStates State => Ask<IGameModelProvider>().GetGameModel().GameState;

        private void SignInAsHero()
        {
            StartProgram();
            SignIn("hero", "hero123");
            // The main square state alone is not enough: the frame's buttons may not exist yet,
            // and later clicks need them.
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath("HUD/Frame/shopButton") != null);
        }

        [Fact]
        public void TheNameplateShowsThePlayerFileAndTheRefreshButtonReadsItAgain()
        {
            SignInAsHero();
            const string plate = "HUD/PlayerNameplate/NameplateRoot/";
            // The rank image's texture is taken as a sign that the nameplate has been filled, so
            // the single dump below can check every field at once.
            RunUntil(() => EngineLoop.Dump().Contains(plate + "RankPanelRoot/RankImage  texture="));
            var dump = EngineLoop.Dump();
            // Each entry is a line of the dump: the object's path, two spaces, then its text or
            // property.
            foreach (var shown in new[] { "Nickname  \"hero\"", "Level  \"5\"", "HealthBar  fill=0.8", "ExperienceBar  fill=0.25", "ValorBar  fill=0.2",
                         "ClanImage  texture=", "AvatarImage  texture=", "FrameImage  texture=" })
                Assert.Contains(plate + shown, dump);

            var file = Path.Combine(DataDir, "players", "hero.xml");
            // With hp_cur 80 the health bar shows fill 0.8; rewriting it to 45 and the level to 6
            // lets the refresh be checked by fill 0.45 and level "6".
            File.WriteAllText(file, File.ReadAllText(file).Replace("<hp_cur>80", "<hp_cur>45").Replace("<level>5", "<level>6"));
            Command("click HUD/Frame/refreshButtonRoot/refreshButton");
            RunUntil(() => EngineLoop.Dump().Contains(plate + "Level  \"6\""));
            Assert.Contains(plate + "HealthBar  fill=0.45", EngineLoop.Dump());
        }

        [Fact]
        public void AVideoAvatarReadAgainKeepsOneVideoPlayerOnTheNameplate()
        {
            var file = Path.Combine(DataDir, "players", "hero.xml");
            // Pointing the avatar at a webm file turns it into a video, shown through a
            // RenderTexture.
            File.WriteAllText(file, File.ReadAllText(file).Replace("hero_combat.png", "hero.webm"));
            SignInAsHero();
            var avatar = EngineLoop.FindPath("HUD/PlayerNameplate/NameplateRoot/AvatarImage").GetComponent<UnityEngine.UI.RawImage>();
            RunUntil(() => avatar.enabled && avatar.texture is RenderTexture);
            var first = avatar.texture;
            Command("click HUD/Frame/refreshButtonRoot/refreshButton");
            // A refresh must bring a new texture, not reuse the first one.
            RunUntil(() => avatar.enabled && avatar.texture is RenderTexture && !ReferenceEquals(avatar.texture, first));
            // Two extra frames give the old texture time to go before it is checked.
            Frames(2);
            // The first texture is expected to compare equal to null, and only one video player
            // must remain.
            Assert.True(first == null);
            Assert.Single(EngineLoop.FindPath("HUD/PlayerNameplate").GetComponentsInChildren<Prividex.Code.Modules.ManagedVideoPlayerSystem.ManagedManualVideoPlayer>());
        }

        [Fact]
        public void TheFramesLinksTakeThePlayerIntoTheirBuildingAndTheStateFollows()
        {
            SignInAsHero();
            // Each frame link changes the game state, and the auction's state is also written to
            // the player's file.
            Command("click HUD/Frame/shopButton");
            RunUntil(() => State == GameStates.Shop);
            Command("click HUD/Frame/auctionButton");
            RunUntil(() => State == GameStates.Auction);
            Assert.Contains("state=\"auctionBuildingObject\"", File.ReadAllText(Path.Combine(DataDir, "players", "hero.xml")));
        }

        [Fact]
        public void TheLocationNameplateShowsTheLocationsTitleAndTheLoadHintTheMainDatasHint()
        {
            SignInAsHero();
            // The location title may take longer than the default ten seconds to arrive, so this
            // wait allows twenty.
            RunUntil(() => Text("HUD/LocationNameplate/locationNameTextField") == "Main square", 20);
            // Shown directly, since sign-in alone is not waited on to show the load hint.
            EngineLoop.FindPath("HUD/LocationLoadHint").GetComponent<LocationLoadHint>().Show();
            Assert.Equal("Welcome back to the main square.", Text("HUD/LocationLoadHint/root/textField"));
        }

        /// <summary>
        /// Unlike the economy tests' helper, this reads text even from hidden objects, and gives
        /// null only when the path is missing.
        /// </summary>
        private static string Text(string path) => EngineLoop.FindPath(path)?.GetComponent<TMPro.TextMeshProUGUI>().text;

        [Fact]
        public void FullScreenTogglesAndTheSoundCheckboxSetsSoundsAndMusic()
        {
            SignInAsHero();
            // Two different buttons toggle the same full-screen flag, on and then off.
            Command("click HUD/Frame/fullScreenButton");
            Assert.True(Screen.fullScreen);
            Command("click HUD/BottomRightButtonsPanel/fullScreenButton");
            Assert.False(Screen.fullScreen);
            // One checkbox is expected to turn on both the sound and the music settings.
            Command("click HUD/TopRightPanel/panelRoot/allSoundsCheckbox");
            var settings = Ask<ISettings>();
            Assert.True(settings.GetSetting(BoolSettings.Sounds) && settings.GetSetting(BoolSettings.Music));
            Command("click HUD/BottomRightButtonsPanel/forumsButton");
            Assert.Contains(Boot.ServerUrl + "forum/", Application.OpenedUrls);
        }

        [Fact]
        public void TheMapAndBugReportLinksOpenTheMainHostsPagesAndTheTemporaryShopMarkShowsAsTheTopDataSay()
        {
            SignInAsHero();
            // The temporary shop mark appears only once the top data are read, so the test waits
            // for it in the dump.
            RunUntil(() => EngineLoop.Dump().Contains("HUD/Frame/haveTempShopIndicator"));
            Command("click HUD/BottomRightButtonsPanel/mapButton");
            Command("click HUD/BottomRightButtonsPanel/bugReportButton");
            Assert.Contains(Boot.ServerUrl + "map.php", Application.OpenedUrls);
            Assert.Contains(Boot.ServerUrl + "bug_report.php", Application.OpenedUrls);
        }

        [Fact]
        public void TheNameplateHidesInTheAuctionAndTheTopRightPanelInTheBattle()
        {
            SignInAsHero();
            // Active in the hierarchy, so a hidden parent also counts as hidden.
            static bool Active(string path) => EngineLoop.FindPath(path).activeInHierarchy;
            const string plate = "HUD/PlayerNameplate/NameplateRoot", panel = "HUD/TopRightPanel/panelRoot";
            RunUntil(() => Active(plate) && Active(panel));
            Command("click HUD/Frame/auctionButton");
            RunUntil(() => State == GameStates.Auction);
            Assert.False(Active(plate));
            Assert.True(Active(panel));

            var file = Path.Combine(DataDir, "players", "hero.xml");
            // Writing the combat state into the file and asking the checker to read it moves the
            // game into battle without a real fight.
            File.WriteAllText(file, File.ReadAllText(file).Replace("auctionBuildingObject", "CombatObject"));
            Ask<IGameStateChangeChecker>().CheckGameStateChange();
            RunUntil(() => State == GameStates.Battle, 20);
            Assert.False(Active(panel));
        }

        [Fact]
        public void TheCrossLogsOutAndQuitsAndTheExitButtonAsksFirst()
        {
            SignInAsHero();
            // The panel's exit button only asks: answering no leaves the program running.
            Command("click HUD/TopRightPanel/panelRoot/exitButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/YesNoWindow(Clone)") != null);
            Assert.False(Application.IsQuitting);
            Command("click UI/overlayContainer/YesNoWindow(Clone)/noButton");
            // The frame's cross logs out without asking, quits, and leaves the game state at None.
            Command("click HUD/Frame/exitButtonRoot/exitButton");
            RunUntil(() => Application.IsQuitting);
            Assert.True(Requested("logout.php"));
            Assert.Equal(GameStates.None, State);
        }
    }
}
