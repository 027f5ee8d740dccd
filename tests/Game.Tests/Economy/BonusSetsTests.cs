/*
 * Drives the bonus sets window through the real boot path and checks what a chosen sub-set shows.
 * OpenSubSet signs in, opens the window through the chat's markup event channel, then clicks down
 * through set, level and sub-set, waiting after each click because every level of the list is
 * filled over later frames. ItemTitles reads the item grid as a sorted list of titles, so
 * assertions ignore layout order. Each test then checks tabs, stats, filters or the item hint
 * against the three items the sub-set holds.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Start;
using UnityEngine;
using UnityEngine.Engine;
using VelroLix.Markup;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The bonus sets (021), opened by the chat's "show_window BonusSets" command.</summary>
    public class BonusSetsTests : EconomyTest
    {
        /// <summary>
        /// Every path below is built on the window's cloned instance, so these constants only
        /// resolve while the window is open.
        /// </summary>
        private const string Window = "UI/regularContainer/BonusSets(Clone)";
        private const string Bindings = Window + "/_view/_bindings/";
        private const string Set = Bindings + "_listGroup/_content/Set(Clone)/";
        private const string Level = Set + "_subGroup/Level(Clone)/";
        private const string Grid = Bindings + "_descriptionGroup/_itemsGroup";

        /// <summary>Opens the window as the chat's command does, then the first set's first level's first sub-set.</summary>
        private void OpenSubSet()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => Boot.ChatValues.ChatActs.Value != null);
            // The same event the chat publishes for its "show_window BonusSets" command, so the
            // window opens by its normal route.
            Boot.ChatValues.JsActions.Publish(new JsActionMarkupEvent(new List<string> { "show_window", "BonusSets" }));
            // Each click below waits for the next group's label, because the choose button of a
            // row that is not yet built cannot be clicked.
            RunUntil(() => Text(Set + "_mainTitleLabel") != null);
            Command($"click {Set}_chooseButton");
            RunUntil(() => Text(Level + "_label") != null);
            Command($"click {Level}_chooseButton");
            RunUntil(() => Text(Level + "_subGroup/SubSet(Clone)/_titleLabel") != null);
            Command($"click {Level}_subGroup/SubSet(Clone)/_chooseButton");
            // The test data's sub-set holds three items; waiting for all three keeps every test
            // from reading a half-filled grid.
            RunUntil(() => ItemTitles(Grid).Length == 3);
        }

        /// <summary>
        /// Slots without a model are skipped and titles are sorted, so {"Steel dagger","Iron
        /// sword","Ruby"} reads as Iron sword, Ruby, Steel dagger; a missing grid yields an empty
        /// array instead of throwing.
        /// </summary>
        private static string[] ItemTitles(string path) => EngineLoop.FindPath(path)?.GetComponentsInChildren<IItem>().Where(i => i.Model != null)
            .Select(i => i.Model.Title).OrderBy(t => t).ToArray() ?? new string[0];

        [Fact]
        public void ASubSetShowsItsItemsByKindOfSetAndItsStats()
        {
            OpenSubSet();
            Assert.Equal(new[] { "player_game", "bonusset" }, EngineLoop.FindPath(Bindings + "_tabGroup").GetComponentsInChildren<TMPro.TextMeshProUGUI>()
                .Select(t => t.text));
            Assert.Equal(("Iron set", "Level 1", "Iron pair"), (Text(Set + "_mainTitleLabel"), Text(Level + "_label"), Text(Level + "_subGroup/SubSet(Clone)/_titleLabel")));
            Assert.Equal(new[] { "Iron sword", "Ruby", "Steel dagger" }, ItemTitles(Grid));
            // A column per slot: the sword alone in the first, the dagger and the ruby in the second.
            Assert.Equal(2, EngineLoop.FindPath(Grid + "/_itemRowParent").transform.Cast<Transform>().Count(row => row.gameObject.activeSelf));
            Assert.Equal(new[] { "Strength:", "Armour:" }, EngineLoop.FindPath(Bindings + "_descriptionGroup/_statsGroup/_content")
                .GetComponentsInChildren<TMPro.TextMeshProUGUI>().Where(t => t.name == "keyText").Select(t => t.text));
            // The dagger is expected to be shown as a ghost, unlike the other two items.
            Assert.True(EngineLoop.FindPath(Grid).GetComponentsInChildren<IItem>().Single(i => i.Model.Title == "Steel dagger").Model.IsGhost);
        }

        [Fact]
        public void TheFiltersKeepOnlyTheItemsThatPassThemAll()
        {
            OpenSubSet();
            // Each click flips a toggle, and the grid keeps only items that pass every toggle that
            // is on: game alone drops Ruby, game plus level also drops the dagger.
            Command($"click {Bindings}_filtersGroup/_gameToggle");
            Assert.Equal(new[] { "Iron sword", "Steel dagger" }, ItemTitles(Grid));
            Command($"click {Bindings}_filtersGroup/_levelToggle");
            Assert.Equal(new[] { "Iron sword" }, ItemTitles(Grid));
            // Clicking game and level again turns them off, so only the clan filter decides the
            // next result.
            Command($"click {Bindings}_filtersGroup/_gameToggle");
            Command($"click {Bindings}_filtersGroup/_levelToggle");
            Command($"click {Bindings}_filtersGroup/_myClanToggle");
            Assert.Equal(new[] { "Ruby" }, ItemTitles(Grid));
            // With the clan filter on, the game filter is expected to stop taking clicks.
            Assert.False(EngineLoop.FindPath(Bindings + "_filtersGroup/_gameToggle").GetComponent<UnityEngine.UI.Toggle>().interactable);
        }

        [Fact]
        public void TheArtefactFilterKeepsOnlyArtefacts()
        {
            OpenSubSet();
            Command($"click {Bindings}_filtersGroup/_artefactToggle");
            // None of the sub-set's three items is an artefact, so the grid empties.
            Assert.Empty(ItemTitles(Grid));
        }

        [Fact]
        public void PressingAnItemShowsItsHint()
        {
            OpenSubSet();
            var sword = EngineLoop.FindPath(Grid).GetComponentsInChildren<IItem>().Single(i => i.Model.Title == "Iron sword");
            // The item gets a unique name so the path built from it addresses this item and not a
            // sibling.
            sword.GameObject.name = "sword";
            Command($"click {EngineLoop.PathOf(sword.Transform)}");
            var hint = EngineLoop.FindPath(Bindings + "_itemHintContainer");
            // The hint counts as shown only once it is fully opaque and titled with the pressed
            // item.
            RunUntil(() => hint.GetComponent<CanvasGroup>().alpha == 1f && Text(Bindings + "_itemHintContainer/bindings/titleTextField") == "Iron sword");
        }
    }
}
