/*
 * Plays the tavern through its on-screen objects, found by path under the Tavern clone, after the
 * player's saved state puts them inside. The first test goes from the character list into a quest
 * dialog and answers it for a reward. It then returns to the shorter quest list and leaves,
 * checking the exit request. The second test rewrites the tavern data so that one character with
 * no building remains, and expects its dialogs to open at once.
 */
using System.IO;
using System.Linq;
using Game.Tests.Economy;
using Prividex.Code.Common.EnumsAndConstants;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.ZenbeRixBuildings
{
    /// <summary>The tavern (004), entered with the main data's state tavernBuildingObject.</summary>
    public class TavernTests : EconomyTest
    {
        private const string Tavern = "UI/regularContainer/Tavern(Clone)/";
        private const string Row = Tavern + "stage/NpcList(Clone)/npcGroup/NpcItem(Clone)/";
        private const string Dialogs = Tavern + "stage/DialogList(Clone)/";
        private const string Dialog = Tavern + "stage/Dialog(Clone)/";

        /// <summary>
        /// Returns the quest titles in the dialog list, or an empty array while that list object
        /// does not exist yet, so waits on its length can start before the dialog list is built.
        /// </summary>
        private static string[] Quests() => EngineLoop.FindPath(Dialogs + "questsGroup")?.GetComponentsInChildren<TMPro.TextMeshProUGUI>()
            .Select(text => text.text).ToArray() ?? new string[0];

        [Fact]
        public void ACharactersQuestDialogRunsToItsRewardAndTheExitLeavesByTheFallbackLink()
        {
            SignInInto("tavernBuildingObject");
            RunUntil(() => Text(Row + "nameLabel") == "Old Barkeep");
            Assert.Equal("The Drunken Dwarf", Text(Tavern + "mainTitle"));

            Command($"click {Row}talkButton");
            RunUntil(() => Quests().Length == 2);
            Assert.Equal(new[] { "Rats in the cellar", "A letter for the smith" }, Quests());
            Assert.Equal("Old Barkeep", Text(Tavern + "mainTitle"));

            Command($"click {Dialogs}questsGroup/DialogItem(Clone)");
            RunUntil(() => Text(Dialog + "npcText") == "The cellar is full of rats. Will you clear it?");
            Assert.Equal("Kill the rats in the cellar.", Text(Dialog + "targetText"));
            // The answers in their order: the first accepts.
            Assert.Equal("I will.", Text(Dialog + "answersGroup/Answer(Clone)/text"));
            Command($"click {Dialog}answersGroup/Answer(Clone)");
            RunUntil(() => Text(Dialog + "npcText") == "Good! Here is something for the trouble.");
            // Once the reward text shows, no answer object is left and the player holds 2000
            // coins.
            Assert.Null(EngineLoop.FindPath(Dialog + "answersGroup/Answer(Clone)"));
            Assert.Equal(2000, Coins());

            // The finished quest is no longer offered.
            Command($"click {Dialog}backButton");
            RunUntil(() => Quests().Length == 1);
            Assert.Equal(new[] { "A letter for the smith" }, Quests());

            Command($"click {Tavern}close");
            RunUntil(() => State == GameStates.MainSquare && EngineLoop.FindPath(Tavern) == null);
            Assert.True(Requested("action.php?xml=1&acode=comeout&obj_type=16&obj_id=48"));
        }

        [Fact]
        public void ALoneCharacterOfNoBuildingOpensItsDialogsAtOnceWithNoWayBack()
        {
            // Edits tavern.xml before the program starts: the first npc is taken out, marked
            // bldNpc 0 and put back at the end, and then the new first npc is removed. With two
            // npcs A and B, the list goes from A, B to B, A and then to A alone.
            var file = Path.Combine(DataDir, "tavern", "tavern.xml");
            var tavern = System.Xml.Linq.XDocument.Load(file);
            var barkeep = tavern.Root.Elements("npc").First();
            barkeep.Remove();
            barkeep.SetAttributeValue("bldNpc", "0");
            tavern.Root.Add(barkeep);
            tavern.Root.Elements("npc").First().Remove();
            tavern.Save(file);

            SignInInto("tavernBuildingObject");
            RunUntil(() => Quests().Length == 2);
            Assert.Null(EngineLoop.FindPath(Tavern + "stage/NpcList(Clone)"));
            Assert.Null(Text(Dialogs + "backButton/backButtonText"));
            Assert.Equal("Old Barkeep", Text(Tavern + "mainTitle"));
        }
    }
}
