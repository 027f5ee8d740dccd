/*
 * Opens the rating window for a signed-in player and reads its rows, the player's own row, headers
 * and timers by path. The first test checks the current player rating, the per-second countdown,
 * the last period's rows and the clan category. The second removes the clan ratings from
 * ratings.xml and expects only the player types in the type tabs.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;
using ZenbeRix.Rating.Scripts;

namespace Game.Tests.ZenbeRixWindows
{
    public class RatingTests : LoginTest
    {
        private const string Window = "UI/regularContainer/Rating(Clone)/";

        private static string Text(string path) => EngineLoop.FindPath(Window + path)?.GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Collects each rating row under ratingContent as "num nick value" and sorts the strings,
        /// so the comparison does not depend on the rows' order in the scene. The sort is by text,
        /// so a row numbered 10 would come before one numbered 2.
        /// </summary>
        private static string[] Rows() => Object.FindObjectsOfType<RatingItemCompound>()
            .Where(row => row.transform.parent.name == "ratingContent")
            .Select(row => $"{row.transform.Find("num").GetComponent<TextMeshProUGUI>().text} {row.transform.Find("nick").GetComponent<TextMeshProUGUI>().text} {row.transform.Find("value").GetComponent<TextMeshProUGUI>().text}")
            .OrderBy(row => row).ToArray();

        private static string PlayerRow() => $"{Text("playerRatingItem/num")} {Text("playerRatingItem/nick")} {Text("playerRatingItem/value")}";

        /// <summary>Clicks the tab of a group whose label reads the text (the tabs are clones of one template).</summary>
        private void ClickTab(string group, string label)
        {
            // Renames the tab object after its label, because the clones share one name and
            // Command addresses the tab by path.
            var tab = EngineLoop.FindPath(Window + group).GetComponentsInChildren<TextMeshProUGUI>().First(text => text.text == label).transform.parent;
            tab.name = label;
            Command($"click {Window}{group}/{label}");
        }

        [Fact]
        public void TheRatingsShowTheirRowsThePlayersOwnAndTheOtherPeriodAndCategory()
        {
            StartAndSignIn();
            Ask<IUiManager>().OpenArbitraryUi(Uis.Rating);
            RunUntil(() => Rows().Length == 3);

            Assert.Equal(new[] { "1 smith [9] 5400", "2 social [6] 700", "3 hero [5] 300" }, Rows());
            Assert.Equal("3 hero [5] 300", PlayerRow());
            Assert.Equal("Experience points", Text("ratingHeaderValue"));
            Assert.Equal("The players with the most experience.\nRead <u><color=\"blue\"><link=\"https://127.0.0.1/rules\">the rules</link></color></u>.", Text("ratingDescription"));
            Assert.Contains("November 2023", Text("timeUpdatedValue"));
            // The period's time left counts down each second.
            Assert.Equal("1 h 1 min 1 s.", Text("timeLeftValue"));
            // Sixty frames of 0.02 seconds pass 1.2 seconds, so the timer drops by one second.
            Frames(60, 0.02f);
            Assert.Equal("1 h 1 min 0 s.", Text("timeLeftValue"));

            Command($"click {Window}lastPeriodTab");
            RunUntil(() => Rows().Length == 1);
            Assert.Equal(new[] { "1 hero [4] 250" }, Rows());
            // The last period's rows come from a request that carries id=1.
            Assert.True(Requested("xml/ratingsxml.php?t=ratings&id=1"));

            Command($"click {Window}currentPeriodTab");
            ClickTab("categoryTabGroup", "CLANS");
            RunUntil(() => Rows().Any(row => row.Contains("Iron Hammers")));
            // The clan category offers a single type tab.
            Assert.Equal(new[] { "Clan glory" }, EngineLoop.FindPath(Window + "typeTabGroup").GetComponentsInChildren<TextMeshProUGUI>().Select(text => text.text));
            Assert.Equal(new[] { "1 Iron Hammers 900" }, Rows());
            // Under the clan category, the player's own row shows the player's clan.
            Assert.Equal("1 Iron Hammers 900", PlayerRow());
        }

        [Fact]
        public void RatingsOfPlayersAloneShowWithTheirOneCategory()
        {
            var file = Path.Combine(DataDir, "rating", "ratings.xml");
            var ratings = XDocument.Load(file);
            // Removes every rating of type clan before the program starts.
            ratings.Root.Elements("rating").Where(rating => (string)rating.Attribute("type") == "clan").Remove();
            ratings.Save(file);
            StartAndSignIn();
            Ask<IUiManager>().OpenArbitraryUi(Uis.Rating);
            RunUntil(() => Rows().Length == 3);

            Assert.Equal(new[] { "Experience", "Valor" }, EngineLoop.FindPath(Window + "typeTabGroup").GetComponentsInChildren<TextMeshProUGUI>().Select(text => text.text));
        }
    }
}
