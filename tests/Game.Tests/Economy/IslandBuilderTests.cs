/*
 * Opens the island builder window straight through the UI manager after sign-in, then checks its
 * info, rating and resources tabs against the data files. Open waits for the info tab's two level
 * labels, so each test starts on a filled window. The rating test reads each row as one
 * space-joined text, then clicks the month header and the clan filter. The resources tests type an
 * amount into a row's stepper and confirm in the yes/no window. They then check the labels and the
 * items and island files the server writes. Rows are renamed at run time so command paths can
 * reach them.
 */
using System.IO;
using System.Linq;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Economy
{
    /// <summary>The island builder's tabs (142), in their window (Uis.IslandBuilder), which the UI manager opens by its id.</summary>
    public class IslandBuilderTests : EconomyTest
    {
        private const string Window = "UI/regularContainer/IslandBuilder(Clone)/";
        private const string Rating = Window + "rating/_bindings/";
        private const string Resources = Window + "resources/_bindings/";

        /// <summary>
        /// The UI manager is called only after the game has reached the main square.
        /// </summary>
        private void Open()
        {
            StartProgram();
            SignIn("hero", "hero123");
            RunUntil(() => State == GameStates.MainSquare);
            Ask<IUiManager>().OpenArbitraryUi(Uis.IslandBuilder);
            RunUntil(() => Texts(Window + "info/_bindings", "_levelLabel").Length == 2);
        }

        /// <summary>
        /// Returns the text of every TextMeshPro child named field, in hierarchy order. If FindPath
        /// finds nothing, this throws.
        /// </summary>
        private static string[] Texts(string path, string field) => EngineLoop.FindPath(path).GetComponentsInChildren<TMPro.TextMeshProUGUI>()
            .Where(t => t.name == field).Select(t => t.text).ToArray();

        /// <summary>The rows of the rating in their order: place, nick, this month's value, the all-time value.</summary>
        private static string[] Rows() => EngineLoop.FindPath(Rating + "_userItemsGroup").transform.Cast<Transform>().Where(row => row.gameObject.activeSelf)
            .Select(row => string.Join(" ", new[] { "_placeLabel", "_nickLabel", "_currentMonthValueLabel", "_totalTimeValueLabel" }
                .Select(field => row.Find("_bindings/" + field).GetComponent<TMPro.TextMeshProUGUI>().text))).ToArray();

        [Fact]
        public void TheInfoTabShowsEachBuildingsLevels()
        {
            Open();
            const string info = Window + "info/_bindings/";
            Assert.Equal(new[] { "Lighthouse", "Harbour" }, Texts(info + "_tabGroupRectTransform", "label"));
            Assert.Equal(new[] { "1 level", "2 level" }, Texts(info.TrimEnd('/'), "_levelLabel"));
            // The tab has no fixed name, so the Harbour label's parent is renamed to give the
            // click a path.
            EngineLoop.FindPath(info + "_tabGroupRectTransform").GetComponentsInChildren<TMPro.TextMeshProUGUI>().Single(t => t.text == "Harbour").transform.parent.name = "harbour";
            Command($"click {info}_tabGroupRectTransform/harbour");
            // The Harbour tab shows one level, level 1, priced at 800.
            Assert.Equal(new[] { "1 level" }, Texts(info.TrimEnd('/'), "_levelLabel"));
            Assert.Equal(new[] { "800" }, Texts(info.TrimEnd('/'), "_moneyLabel"));
        }

        [Fact]
        public void TheRatingSortsByMonthOrAllTimeAndFiltersTheClan()
        {
            Open();
            Command($"click {Window}tabs/rating");
            RunUntil(() => Rows().Length == 3);
            // By default the rows follow the all-time value: 700, 300, 100.
            Assert.Equal(new[] { "1 smith 40 700", "2 hero 90 300", "3 stranger 10 100" }, Rows());
            // The total row sums the three: 40 + 90 + 10 = 140 this month and 700 + 300 + 100 =
            // 1100 in all.
            Assert.Equal(new[] { "All of us", "140", "1100" }, new[] { "_nickLabel", "_currentMonthValueLabel", "_totalTimeValueLabel" }
                .Select(field => Text(Rating + "_totalRatingItem/_bindings/" + field)));
            // hero, the signed-in player, is second by all-time value.
            Assert.Equal("2", Text(Rating + "_selfRatingItem/_bindings/_placeLabel"));
            Command($"click {Rating}_currentMonthHeaderButton");
            // Sorted by this month the order becomes 90, 40, 10, and the place labels keep their
            // all-time numbers.
            Assert.Equal(new[] { "2 hero 90 300", "1 smith 40 700", "3 stranger 10 100" }, Rows());
            Command($"click {Rating}_showCurrentMembersCheckbox");
            // Only current clan members remain: stranger drops out and the month order holds.
            Assert.Equal(new[] { "2 hero 90 300", "1 smith 40 700" }, Rows());
        }

        [Fact]
        public void GivingAResourceTakesItFromTheBackpackAndRaisesThePlayersContribution()
        {
            Open();
            Command($"click {Window}tabs/resources");
            RunUntil(() => EngineLoop.FindPath(Resources + "_resourcesGroup")?.GetComponentsInChildren<IItem>().Length == 2);
            // Rows come in their shown order: index 0 is the potion and index 1 the dagger.
            var rows = EngineLoop.FindPath(Resources + "_resourcesGroup").transform.Cast<Transform>().ToArray();
            Assert.Equal(new[] { "Healing potion", "Steel dagger" }, rows.Select(r => r.GetComponentInChildren<IItem>().Model.Title));
            // Holding no daggers, their row can give none.
            Assert.False(rows[1].Find("_putButton").GetComponent<UnityEngine.UI.Button>().interactable);
            Assert.Equal(("300", "1200"), (Text(Resources + "_selfContributionMoneyLabel"), Text(Resources + "_clanWalletGroupMoneyLabel")));
            // Renamed so the type and click commands can reach the potion row.
            rows[0].name = "potion";
            Command($"type {Resources}_resourcesGroup/potion/_numericStepper/inputField 3");
            Command($"click {Resources}_resourcesGroup/potion/_putButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/YesNoWindow(Clone)/yesButton") != null);
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            // Three potions raise both totals by 30, 10 per potion: 300 becomes 330 and 1200
            // becomes 1230.
            RunUntil(() => Text(Resources + "_selfContributionMoneyLabel") == "330");
            Assert.Equal("1230", Text(Resources + "_clanWalletGroupMoneyLabel"));
            // The potion stack falls from 5 to 2, which the file check below confirms.
            RunUntil(() => EngineLoop.FindPath(Resources + "_resourcesGroup").GetComponentsInChildren<IItem>().FirstOrDefault()?.Model.Amount == 2);
            Assert.Contains("art_id=\"1003\" color=\"#dc0600\" amount=\"2\"", File.ReadAllText(ItemsFile));
        }

        [Fact]
        public void GivingMoreThanTheBackpackHoldsShowsTheServersError()
        {
            Open();
            Command($"click {Window}tabs/resources");
            RunUntil(() => EngineLoop.FindPath(Resources + "_resourcesGroup")?.GetComponentsInChildren<IItem>().Length == 2);
            var items = ItemsFile;
            // The file now holds one potion while the window still shows the loaded stack. The
            // client therefore lets 3 through and only the server refuses.
            File.WriteAllText(items, File.ReadAllText(items).Replace("art_id=\"1003\" color=\"#dc0600\" amount=\"5\"", "art_id=\"1003\" color=\"#dc0600\" amount=\"1\""));
            EngineLoop.FindPath(Resources + "_resourcesGroup").transform.GetChild(0).name = "potion";
            Command($"type {Resources}_resourcesGroup/potion/_numericStepper/inputField 3");
            Command($"click {Resources}_resourcesGroup/potion/_putButton");
            RunUntil(() => EngineLoop.FindPath("UI/overlayContainer/YesNoWindow(Clone)/yesButton") != null);
            Command("click UI/overlayContainer/YesNoWindow(Clone)/yesButton");
            RunUntil(() => Said("You do not have so many of this resource."));
            // After the refusal the clan income stays at 1200.
            Assert.Contains("res_clan_income=\"1200\"", File.ReadAllText(Path.Combine(DataDir, "island", "island.xml")));
        }
    }
}
