using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;
using VelroLix;
using VelroLix.SkillTree;
using Xunit;

namespace Game.Tests.SkillTree
{
    /// <summary>007's skill tree, as the program shows it once signed in (hero: Fire and Water, 3 points, Spark chosen for battle).</summary>
    public class SkillTreeTests : LoginTest
    {
        private const string Fire = "SkillTree/left/_skillNodesParent/";
        private const string Slots = "SkillTree/Slots/";

        private void StartSignedIn()
        {
            StartAndSignIn();
            RunUntil(() => EngineLoop.FindPath(Fire + "node(Clone)") != null);
        }

        private static string Text(string path) => EngineLoop.FindPath(path)?.GetComponent<TMP_Text>().text;

        /// <summary>The nodes of a tree as "level/levels frame", in their order; each node renamed after its place, for a click.</summary>
        private static string[] Nodes(string tree) => Enumerable.Range(0, EngineLoop.FindPath(tree.TrimEnd('/')).transform.childCount).Select(i =>
        {
            var node = EngineLoop.FindPath(tree.TrimEnd('/')).transform.GetChild(i);
            node.name = "node" + i;
            return $"{Text(tree + node.name + "/_leftDigit")}/{Text(tree + node.name + "/_rightDigit")} {node.Find("_frame").GetComponent<Image>().sprite.name}";
        }).ToArray();

        private static string Slot(int i) => EngineLoop.FindPath(Slots + "slot" + i + "/_frame").GetComponent<Image>().sprite?.name;

        private XElement Tree() => XDocument.Load(Path.Combine(DataDir, "skills", "hero.xml")).Root;

        [Fact]
        public void TheTreesLoadAndANodesNextLevelIsLearnedAfterTheDialog()
        {
            StartSignedIn();
            Assert.Equal(("FIRE", "WATER", "3"), (Text("SkillTree/left/_treeSign"), Text("SkillTree/right/_treeSign"), Text("SkillTree/Points/_freePointsText")));
            // Spark learned in full; Flame and Blaze below it may be learned; Ice wall waits for Frost... which is full.
            Assert.Equal(new[] { "2/2 full", "0/1 active", "1/2 active" }, Nodes(Fire));
            Assert.Equal(new[] { "1/1 full", "0/2 active" }, Nodes("SkillTree/right/_skillNodesParent/"));

            // The click's dialog is filled once its modal shows, with no error on the way.
            var errors = new List<string>();
            Application.logMessageReceived += (text, _, type) => { if (type == LogType.Exception || type == LogType.Error) errors.Add(text); };
            Command($"click {Fire}node1");
            const string dialog = "UI/regularContainer/FadingModalView(Clone)/_contentRoot/SkillHint/_view/_content/_contentPrefab(Clone)/";
            RunUntil(() => EngineLoop.FindPath(dialog + "dialogButtons(Clone)/_ok") != null);
            Assert.Equal("Flame", Text(dialog + "caption(Clone)/text0"));
            Assert.Empty(errors);
            Command($"click {dialog}dialogButtons(Clone)/_ok");
            RunUntil(() => Text("SkillTree/Points/_freePointsText") == "2");
            Assert.Equal(new[] { "2/2 full", "1/1 full", "1/2 active" }, Nodes(Fire));
            Assert.Equal(("1", "2"), ((string)Tree().Descendants("cont").Single(c => (string)c.Attribute("id") == "12").Attribute("cur_level"), (string)Tree().Attribute("points")));
        }

        [Fact]
        public void EveryAccountHasItsTree()
        {
            // The newbie has agreed to the documents already.
            var newbie = Path.Combine(DataDir, "players", "newbie.xml");
            File.WriteAllText(newbie, File.ReadAllText(newbie).Replace("agreed=\"0\"", "agreed=\"1\""));
            foreach (var (login, points, nodes) in new[] {
                ("smith", "1", new[] { "1/2 active", "0/1 disabled", "0/2 disabled", "1/1 full", "0/2 active" }),
                ("newbie", "1", new[] { "0/2 active", "0/1 disabled", "0/2 disabled", "0/1 active", "0/2 disabled" }),
                ("social", "2", new[] { "0/2 active", "0/1 disabled", "0/2 disabled", "1/1 full", "0/2 active" }) })
            {
                StartAndSignIn(login, login + "123");
                RunUntil(() => EngineLoop.FindPath("SkillTree/right/_skillNodesParent/node(Clone)") != null);
                Assert.Equal(points, Text("SkillTree/Points/_freePointsText"));
                Assert.Equal(nodes, Nodes(Fire).Concat(Nodes("SkillTree/right/_skillNodesParent/")));
            }
        }

        [Fact]
        public void AFreeSlotTakesTheChosenSpellAndItsDeleteButtonClearsIt()
        {
            StartSignedIn();
            Assert.Equal(new[] { "occupied", "ready", "closed", "closed" }, Enumerable.Range(0, 4).Select(Slot));

            // The choice lists the learned spells with mana that are not chosen yet: Frost (Blaze's first level has none).
            Command($"click {Slots}slot1");
            const string choice = "UI/regularContainer/SkillSelectionWindow(Clone)/_prefabsContainer/";
            RunUntil(() => EngineLoop.FindPath(choice + "skill(Clone)") != null);
            Assert.Single(Object.FindObjectsOfType<SkillSelectionPrefab>());
            Command($"click {choice}skill(Clone)");
            RunUntil(() => Slot(1) == "occupied");
            Assert.Equal(("11,21", "ready"), ((string)Tree().Element("user").Attribute("selected_spells"), Slot(2)));

            // Its delete button shows while the pointer is over the slot.
            EngineLoop.FindPath(Slots + "slot1").GetComponent<SkillSlot>().OnPointerEnter(null);
            Command($"click {Slots}slot1/_deleteButton");
            RunUntil(() => Slot(1) == "ready");
            Assert.Equal("11", (string)Tree().Element("user").Attribute("selected_spells"));
        }

        [Fact]
        public void ThePointsResetAfterTheConfirmationAndNotWithoutTheCrystals()
        {
            StartSignedIn();
            Command("click SkillTree/Points/_resetButton");
            const string window = "UI/regularContainer/ResetSkillPointsWindow(Clone)/";
            RunUntil(() => EngineLoop.FindPath(window + "_yesButton") != null);
            Command($"click {window}_yesButton");
            // Spark's two levels and Blaze's and Frost's one come back: 3 + 4 points, the chosen spells cleared.
            RunUntil(() => Text("SkillTree/Points/_freePointsText") == "7");
            Assert.Equal(new[] { "0/2 active", "0/1 disabled", "0/2 disabled" }, Nodes(Fire));
            Assert.Equal("ready", Slot(0));
            Assert.Equal(("7", "2.5"), ((string)Tree().Attribute("points"),
                (string)XDocument.Load(Path.Combine(DataDir, "players", "hero.xml")).Root.Element("user_info").Element("user_money_real")));

            // A second reset costs 10 crystals more than the 2.5 left: the server's error shows and nothing changes.
            Command("click SkillTree/Points/_resetButton");
            RunUntil(() => EngineLoop.FindPath(window + "_yesButton") != null);
            Command($"click {window}_yesButton");
            RunUntil(() => Message("You do not have enough crystals."));
            Assert.Equal("7", Text("SkillTree/Points/_freePointsText"));
        }
    }
}
