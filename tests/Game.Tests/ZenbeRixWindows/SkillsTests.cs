using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests.ZenbeRixWindows
{
    public class SkillsTests : LoginTest
    {
        private const string Window = "UI/regularContainer/SkillTree(Clone)/";
        private const string Tree = Window + "availableSpells/_treeGroup/";

        private static string Sprite(string path) => EngineLoop.FindPath(path)?.GetComponent<Image>().sprite?.texture.name;

        /// <summary>A spell's look in the tree: learned or not, then its level marks.</summary>
        private static string Spell(string cell) => string.Join(" ", new[] { Sprite(Tree + cell + "/_upperImage") }
            .Concat(Enumerable.Range(1, 3).Select(level => Tree + cell + "/level" + level).Where(path => EngineLoop.FindPath(path)?.activeInHierarchy == true).Select(Sprite)));

        [Fact]
        public void TheSkillsWindowShowsTheTreeAndTheChosenSpellsAndLoadsAgainWhenALearningTimeRunsOut()
        {
            var file = Path.Combine(DataDir, "skills", "hero.xml");
            File.WriteAllText(file, File.ReadAllText(file).Replace("time_left=\"90\"", "time_left=\"2\""));
            StartAndSignIn();
            // 007's skill tree (the SkillTree scene) loads the same script once the HTTP server is up.
            RunUntil(() => EngineLoop.FindPath("SkillTree/left/_skillNodesParent/node(Clone)") != null);
            var loads = Server.Requests.Count(request => request.Path == "xml/spellxml.php");
            Ask<IUiManager>().OpenArbitraryUi(Uis.SpellTree);
            RunUntil(() => Sprite(Tree + "spell1_1/_upperImage") != null);

            // The root and its two children, each under a link from the learned root; Blaze is still being learned.
            Assert.Equal(("active levelActive levelActive", "inactive levelInactive", "active levelActive levelInactive"),
                (Spell("spell1_1"), Spell("spell1_2"), Spell("spell2_2")));
            Assert.Equal(("activeDownLeft", "activeDownRight"), (Sprite(Tree + "link1/image"), Sprite(Tree + "link2/image")));
            Assert.False(EngineLoop.FindPath(Tree + "spell2_1").activeSelf);
            Assert.True(EngineLoop.FindPath(Tree + "spell1_1/_selectedDecorGroup").activeSelf);
            Assert.True(EngineLoop.FindPath(Tree + "spell2_2/_timeLeftGroup").activeSelf);
            Assert.Equal("Strike", EngineLoop.FindPath(Window + "availableSpells/_baseSpellTitle").GetComponent<TextMeshProUGUI>().text);
            // The chosen spell, a free slot, the slot to buy and the locked one (2 combat points of 4).
            Assert.Equal(new[] { "main", "main", "addNew", "locked" }, EngineLoop.FindPath(Window + "selectedSpells/_content").GetComponentsInChildren<Transform>()
                .Where(t => t.name == "_bg").Select(t => t.GetComponent<Image>().sprite.texture.name));

            // Once learnt, the next load shows Blaze in full.
            File.WriteAllText(file, File.ReadAllText(file).Replace("cur_level=\"1\" time_left=\"2\"", "cur_level=\"2\""));
            RunUntil(() => Spell("spell2_2") == "active levelActive levelActive");
            Assert.False(EngineLoop.FindPath(Tree + "spell2_2/_timeLeftGroup").activeSelf);
            Assert.Equal(loads + 2, Server.Requests.Count(request => request.Path == "xml/spellxml.php"));
        }
    }
}
