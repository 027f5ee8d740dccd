/*
 * Tests the map's clickable location objects: hovering and clicking one, reloads of object data on
 * a timer and on a chat command, and entering and leaving every building. ClickObject first waits
 * until the pointer resolver maps the object's own position back to that object, then sends the
 * console click, so a click only goes out once the object can be hit. Progress is judged by the
 * game model's state, by which windows under the UI's regular container are active, and by the
 * requests the server recorded.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Locations
{
    public class ObjectsTests : LocationsTest
    {
        /// <summary>
        /// Counts the object-type data requests made so far; a test compares this against an
        /// earlier count to detect a new load.
        /// </summary>
        private int ObjectTypeRequests => Server.Requests.Count(r => r.Path == "xml/locationxml.php");

        /// <summary>Clicks the object once the map answers it under its place (its art loaded).</summary>
        private void ClickObject(string name)
        {
            // The resolver comes from the locations registry, not from the main registry that Ask
            // reads.
            var resolver = Boot.LocationsRegistry.Ask<IInteractableLocationsObjectUnderPointerResolver>();
            // The resolver only returns this same transform once the object's art is loaded and
            // hit-testable at its place; a click before that could miss.
            RunUntil(() => Find("Objects/" + name) is { } o && resolver.GetInteractableLocationsObjectUnderWorldPoint2D(o.transform.position)?.transform == o.transform);
            Frames(5);
            Command($"click {Map}Objects/{name}");
        }

        [Fact]
        public void HoveringAnObjectHintsItsTitleAndClickingItWalksToItAndCallsItsActionWhichChangesTheState()
        {
            EnterMap();
            ClickObject("Tavern 12");
            RunUntil(() => Find("ObjectHint/text").GetComponent<TMPro.TMP_Text>().text == "Tavern");
            // The action's icon shows over the tavern on the way.
            RunUntil(() => Find("ActionIndicator/animator").GetComponent<Animator>().runtimeAnimatorController?.name == "Enter");
            Assert.True(Find("ActionIndicator/renderer").GetComponent<Renderer>().enabled);
            RunUntil(() => Ask<IGameModelProvider>().GetGameModel().GameState == GameStates.Tavern, 20);
            RunUntil(() => HeroCell == new Vector2Int(4, 3));
            // The action call carries the object's type and id; for "Tavern 12" the id is the 12
            // in the object's name.
            Assert.True(Requested("action.php?xml=1&obj_type=7&obj_id=12"));
        }

        [Fact]
        public void ObjectsReloadEveryTenSecondsWhileTheLocationHasAChangingObjectAndOnTheChatCommand()
        {
            EnterMap();
            RunUntil(() => Find("Objects/Tavern 12") != null);
            var before = ObjectTypeRequests;
            // Ten frames of 1.05 add up to 10.5, just past the ten-second reload period named in
            // the test.
            Frames(10, 1.05f);
            RunUntil(() => ObjectTypeRequests > before);
            // The baseline is taken again, so the next wait counts only the load caused by the
            // chat command.
            before = ObjectTypeRequests;
            // As the chat commands' dispatcher (025) calls its responders.
            Boot.Registry.AskAll<IReloadLocationsObjectsChatCommandResponder>().ForEach(r => r.RespondToReloadLocationsObjectChatCommand());
            RunUntil(() => ObjectTypeRequests > before);
            Assert.NotNull(Find("Objects/Tavern 12"));
        }

        private static GameStates State => Ask<IGameModelProvider>().GetGameModel().GameState;

        /// <summary>
        /// The property pattern is false both when the path is missing and when the object exists
        /// but is inactive in the hierarchy.
        /// </summary>
        private static bool Shows(string path) => EngineLoop.FindPath("UI/regularContainer/" + path) is { activeInHierarchy: true };

        /// <summary>
        /// Each building's object on the main square leads into it: its window opens and stays open past the reload that
        /// brought the player in, and its exit leads back to the map; so does the group raids' window, which the server's
        /// group_init opens on a state change. No exception on the way.
        /// </summary>
        [Fact]
        public void EachBuildingEnteredFromTheMapKeepsItsWindowOpenAndItsExitLeadsBackToTheMap()
        {
            var exceptions = new List<string>();
            // Exceptions logged anywhere during the walk through the buildings are collected and
            // asserted empty at the end; the finally block removes the handler so later tests are
            // not affected.
            Application.LogCallback onLog = (message, _, type) => { if (type == LogType.Exception) exceptions.Add(message); };
            Application.logMessageReceived += onLog;
            try
            {
                EnterMap();
                foreach (var (building, state, exit) in new[]
                         {
                             ("Tavern 12", GameStates.Tavern, "Tavern(Clone)/close"), ("Statue 14", GameStates.DoubleBattle, "ColosseumEtc(Clone)/closeButton"),
                             ("Bank 15", GameStates.Bank, "Bank(Clone)/closeButton"), ("Shop 16", GameStates.Shop, "Shop(Clone)/closeButton"),
                             ("Smithy 17", GameStates.Smithy, "Smithy(Clone)/closeButton"), ("Auction 18", GameStates.Auction, "Auction(Clone)/closeButton"),
                             ("Junkman 19", GameStates.AutoTrade, "Junkman(Clone)/closeButton"), ("Lucky wheel 20", GameStates.LuckyWheels, "LuckyWheel(Clone)/closeButton"),
                             ("Slots 21", GameStates.SlotsGame, "SlotsAndBonuses(Clone)/close"), ("Town hall 22", GameStates.Town, "TownHall(Clone)/close"),
                             ("Graveyard 23", GameStates.Cemetery, "Graveyard(Clone)/root/regularContentRoot/payButton"),
                             ("Chaos arena 24", GameStates.Chaos, "BattleChaos(Clone)/closeButton"), ("Dark vaults 26", GameStates.WorldArena, "ColosseumEtc(Clone)/closeButton"),
                             ("Tower of despair 27", GameStates.DespairRoad, "ColosseumEtc(Clone)/closeButton"),
                             // The training ends as its video does (the stand-in's has no length).
                             ("Training ground 25", GameStates.EvolutionTrainingBattle, "Training(Clone)")
                         })
                {
                    // The window is the exit's first path segment: "Tavern(Clone)/close" gives
                    // "Tavern(Clone)". For the training ground the exit is the window itself, so
                    // no close click is made and the test waits for the window to end on its own.
                    var window = exit.Split('/')[0];
                    ClickObject(building);
                    RunUntil(() => State == state && Shows(window), 20);
                    if (exit != window)
                    {
                        // Ten frames let the window outlast the reload that brought the player in,
                        // before its exit is checked and clicked.
                        Frames(10);
                        Assert.True(Shows(exit), building);
                        Command("click UI/regularContainer/" + exit);
                    }
                    // Each building must be back on MainSquare with its window gone before the
                    // next one is clicked, so one building's state never overlaps another's.
                    RunUntil(() => State == GameStates.MainSquare && !Shows(window), 20);
                }

                // The server's group_init in the player's data: the group raids' window opens beside the building's.
                var player = Path.Combine(DataDir, "players", "hero.xml");
                // A group_init parameter is inserted right after the opening fv tag of the copied
                // player file, so the server's data asks for the group raids window on the next
                // state change.
                File.WriteAllText(player, File.ReadAllText(player).Replace("<fv>", "<fv><param><name>group_init</name><value>1</value></param>"));
                ClickObject("Tavern 12");
                RunUntil(() => State == GameStates.Tavern && Shows("Tavern(Clone)") && Shows("GroupRaidMainWindow(Clone)/_closeButton"), 20);
                Frames(10);
                Assert.True(Shows("GroupRaidMainWindow(Clone)/_closeButton"));
                Command("click UI/regularContainer/Tavern(Clone)/close");
                // Closing the tavern leaves the raid window open. Waiting for the tavern object
                // again shows the map is back before that window is closed separately.
                RunUntil(() => State == GameStates.MainSquare && !Shows("Tavern(Clone)") && Find("Objects/Tavern 12") != null, 20);
                Command("click UI/regularContainer/GroupRaidMainWindow(Clone)/_closeButton");
                RunUntil(() => !Shows("GroupRaidMainWindow(Clone)"));
                Assert.Empty(exceptions);
            }
            finally { Application.logMessageReceived -= onLog; }
        }
    }
}
