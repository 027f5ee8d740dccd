/*
 * End-to-end tests of the battle screen, each running the program against the test server as hero
 * and driving it by clicks, pointer events and frames. Most tests go through EnterBattle, which
 * starts the program already in the battle; the first reaches the battle from the map instead.
 * They check the fighters' texts, the chips, the battle log, the chat's Logs tab, the music, the
 * return to the map, and the error when the battle server cannot be reached. Some tests first
 * rewrite data/battle/hero.xml (the Rat's hp, the ports) to change what the server does.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.EventSystems;
using Xunit;
using ZenbeRix.Common.SoundSystem.SoundController;

namespace Game.Tests.Battle
{
    public class BattleTests : BattleTest
    {
        [Fact]
        public void AttackingTheRatOnTheMapEntersItsBattleWhereASwapIsSentAndItsBlowTheTurnsAndTheTimerShow()
        {
            EnterMap();
            // Clicking the Rat's cell on the map is the attack that opens the battle, so the
            // player file is not edited here, unlike EnterBattle.
            Command($"click {Map}Grid/Cells 3,7");
            WaitForMyTurn();
            // Comparing one tuple checks all four texts at once, and a failure shows every one of
            // them.
            Assert.Equal(("hero", "Rat", "100", "100"), (Text("leftForeView/nicknameField"), Text("rightForeView/nicknameField"),
                Text("leftForeView/healthPointsField"), Text("rightForeView/healthPointsField")));
            // The 6x6 field gives 36 cells, and Chips has one key per cell name.
            Assert.Equal(36, Chips().Count);
            Assert.Equal(("Blue", "Red", "Blue"), (Chips()["Cell_1_1"], Chips()["Cell_2_1"], Chips()["Cell_2_2"]));
            Assert.Equal("1", Text("turnField"));

            // Before this swap, Cell_1_1 is Blue, Cell_2_1 Red and Cell_2_2 Blue. Swapping puts
            // Blue at Cell_2_1, which completes the bottom row of three blues; that move deals 25,
            // so 100 becomes 75.
            Swap("Cell_2_1", "Cell_2_2");
            RunUntil(() => Text("rightForeView/healthPointsField") == "75");
            // Rat struck back and the turn came back: two turns on.
            RunUntil(() => Text("leftForeView/healthPointsField") == "90" && Text("turnField") == "3" && At("myTurnIndicator") != null);
            RunUntilLogged("Rat hits hero for 10.");
            // Unlike RunUntilLogged, this checks the order: the first four lines must be exactly
            // these, in this sequence.
            Assert.Equal(new[] { "Battle 501 begins.", "hero hits Rat for 25.", "Rat (3) moves.", "Rat hits hero for 10." }, Log.Take(4));
            Assert.Contains("The opponent loses 25", Texts("notificationsContainer"));
            Assert.Contains(Texts("floatsContainer"), t => t.Contains("Hit: 25"));
            // The blue row of three at the bottom was collected and the field refilled.
            Assert.NotEqual(("Blue", "Blue", "Blue"), (Chips()["Cell_1_1"], Chips()["Cell_2_1"], Chips()["Cell_3_1"]));
            // Chips gives null for a cell without a chip, so no null means every emptied cell was
            // filled again.
            Assert.DoesNotContain(null, Chips().Values);

            // The timer is read once, then frames are run, and its value must later fall below the
            // one read.
            var timer = int.Parse(Text("timerField"));
            Frames(150, 0.02f);
            RunUntil(() => int.Parse(Text("timerField")) < timer);
        }

        [Fact]
        public void ADraggedSwapThatMakesNoRowIsShownThenUndoneWhenTheServerRefusesIt()
        {
            EnterBattle();
            var before = Chips();
            var from = At("cellsContainer/Cell_1_1");
            var to = At("cellsContainer/Cell_2_1");
            // Pressing on Cell_1_1 and entering Cell_2_1 is a drag. This swap makes no row.
            ExecuteEvents.Execute(from, new PointerEventData(EventSystem.current), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(to, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Frames(2);
            // The view shows the swap before the server answers: Blue and Red trade places, so
            // Cell_1_1 now reads Red.
            Assert.Equal(("Red", "Blue"), (Chips()["Cell_1_1"], Chips()["Cell_2_1"]));

            // Releasing the pointer sends the swap. The server refuses it, and Cell_1_1 turning
            // Blue again shows the swap being undone.
            ExecuteEvents.Execute(to, new PointerEventData(EventSystem.current), ExecuteEvents.pointerUpHandler);
            RunUntil(() => Chips()["Cell_1_1"] == "Blue");
            // The extra frames give any late change to the chips time to appear, so the comparison
            // with the field before the drag can catch it.
            Frames(100);
            Assert.Equal(before, Chips());
            // A refused swap does no damage and does not advance the turn.
            Assert.Equal(("100", "1"), (Text("rightForeView/healthPointsField"), Text("turnField")));
        }

        [Fact]
        public void CastingTheSpellPlaysItsEffectPutsItsBuffOnTheRatAndLogsIt()
        {
            EnterBattle();
            // Waits until the spell's icon has been requested before clicking the ability's
            // button.
            RunUntil(() => Requested("files/spells/fireball.png"));
            Command($"click {Field}leftAbilitiesContainer/Ability(Clone)/button");
            RunUntil(() => At("containerOverChips/Effect(Clone)") != null);
            // The cast deals 40, so the Rat's 100 becomes 60.
            RunUntil(() => Text("rightForeView/healthPointsField") == "60");
            RunUntil(() => Text("rightBuffsContainer/Buff(Clone)/durationText") == "2");
            RunUntilLogged("Rat (3) is under Fireball.", "hero hits Rat for 40.");
            RunUntil(() => Texts("notificationsContainer").Contains("The opponent loses 40"));
            Assert.Contains(Server.Requests, r => r.Path == "files/abieffects/dxt5_pvr/fireball.json");
        }

        [Fact]
        public void TheBattleEndsWhenTheRatsHealthIsGoneAndTheChatsBattleEndedBringsTheMapBack()
        {
            // With the Rat at 25 hp, the single move of 25 ends the battle.
            EditBattle(data => data.Replace("nick=\"Rat\" level=\"3\" hp=\"100\"", "nick=\"Rat\" level=\"3\" hp=\"25\""));
            EnterBattle();
            Swap("Cell_2_1", "Cell_2_2");
            RunUntil(() => Text("rightForeView/healthPointsField") == "0");
            // The server's chat tells the client the battle is over ("battle_ended"), as the game's server does.
            RunUntil(() => State == GameStates.MainSquare, 20);
            // The battlefield must be gone, and the map's hexagon grid and the hero's actor must
            // be back.
            RunUntil(() => EngineLoop.FindPath("SmallHumanBattlefield(Clone)") == null
                && EngineLoop.Dump().Contains(Map + "Grid/Cells  tiles: hexagon") && EngineLoop.FindPath(Map + "Actors/hero") != null, 20);
            // The player file set to CombatObject by EnterBattle reads MainObject again once the
            // battle is over.
            Assert.Contains("\"MainObject\"", File.ReadAllText(Path.Combine(DataDir, "players", "hero.xml")));
            // The log shows a turn's lines once it is over; the last ones at the shutdown.
            RunUntilLogged("Rat (3) falls.");
        }

        [Fact]
        public void TheChatsLogsTabShowsTheBattleLogsLines()
        {
            EnterBattle();
            Swap("Cell_2_1", "Cell_2_2");
            RunUntilLogged("Rat hits hero for 10.");
            Command($"click {Chat}LogsTab");
            RunUntil(() => Logs().Contains("Battle 501 begins.") && Logs().Contains("Rat hits hero for 10."));
            // The Logs tab shows only battle log lines, so this other text must not appear in it.
            Assert.DoesNotContain("Hail, travellers!", Logs());
        }

        [Fact]
        public void SignedInDuringABattleTheBattlesMusicPlays()
        {
            EnterBattle();
            // The clip is set after sign-in, so the test waits for it instead of reading it at
            // once.
            var music = Object.FindObjectOfType<ThemePlayer>().GetComponent<AudioSource>();
            RunUntil(() => music.clip != null, 20);
            Assert.Equal("battle", music.clip.name);
        }

        private const string Chat = "UI/chatContainer/ChatAndListOfPlayers(Clone)/Chat/";

        /// <summary>The texts the chat's Logs tab shows.</summary>
        private static List<string> Logs() =>
            EngineLoop.FindPath(Chat + "LogsMessages")?.GetComponentsInChildren<TMPro.TextMeshProUGUI>().Select(t => t.text).ToList() ?? new List<string>();

        [Fact]
        public void AfterFiveFailedConnectsTheErrorShowsAndASilentReportIsSent()
        {
            // Port 0 lets the system pick a free port. Stopping the listener straight away leaves
            // a port where nothing accepts connections.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            var port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            // Both the port and ws_port attributes point the battle at that closed port.
            EditBattle(data => data.Replace("<battle ", $"<battle port=\"{port}\" ws_port=\"{port}\" "));
            // These are the steps of EnterBattle without WaitForMyTurn, which would time out
            // because the battle never starts.
            var player = Path.Combine(DataDir, "players", "hero.xml");
            File.WriteAllText(player, File.ReadAllText(player).Replace("\"MainObject\"", "\"CombatObject\""));
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Shown("MessageDisplay") == $"Could not connect to the battle server (port {port}).", 20);
            RunUntil(() => Server.Requests.Any(r => r.Path == "bugreport.php"));
            // Last takes the newest report, in case more than one was sent.
            var report = Server.Requests.Last(r => r.Path == "bugreport.php");
            Assert.EndsWith(": BattleClientController could not connect to server.", report.Form["subject"]);
            // The report's message must name the WebSocket address the client tried, on the
            // loopback host and the closed port.
            Assert.Contains($"URL: ws://127.0.0.1:{port}/", report.Form["message"]);
        }
    }
}
