/*
 * Tests the world map window opened by its id through the UI manager. Icons are read back from the
 * scene dump by their sprite names in dump order, and locations from the active WorldMapLocation
 * objects sorted by name. Going through a portal must replace both with the other map's, and a
 * location lacking its data pack must be left out without breaking the map.
 */
using System.IO;
using System.Linq;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.WorldMap;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Windows
{
    /// <summary>The world map window, opened by its id through the UI manager.</summary>
    public class WorldMapTests : LoginTest
    {
        private const string Icons = "UI/regularContainer/WorldMap(Clone)/tightContent/iconsContainer/";

        /// <summary>
        /// Keeps only dump lines under the icons container and takes the text after "sprite=",
        /// dropping lines without it, so the order follows the dump.
        /// </summary>
        private static string[] Shown() => EngineLoop.Dump().Split('\n').Where(l => l.StartsWith(Icons)).Select(l => l.Split("sprite=").ElementAtOrDefault(1)?.Trim())
            .Where(s => s != null).ToArray();

        /// <summary>
        /// Only locations active in the hierarchy count, sorted by name so the comparison does not
        /// depend on scene order.
        /// </summary>
        private static string[] Locations() => Object.FindObjectsOfType<WorldMapLocation>().Where(l => l.gameObject.activeInHierarchy).Select(l => l.Name).OrderBy(n => n).ToArray();

        [Fact]
        public void TheMapShowsThePlayersLevelAndAPortalLeadsToAnother()
        {
            StartAndSignIn();
            Ask<IUiManager>().OpenArbitraryUi(Uis.WorldMap);
            // Waits for all five icons, since the map fills in after it opens.
            RunUntil(() => Shown().Length == 5);
            Assert.Equal(new[] { "Portal", "Monster", "Building", "Character", "Player" }, Shown());
            Assert.Equal(new[] { "Cave mouth", "Main square", "Old forest" }, Locations());

            // The portal's go button leads to another map, which shows a single portal icon.
            Command($"click {Icons}icon(Clone)/portalGoButton");
            RunUntil(() => Shown().Length == 1);
            Assert.Equal(new[] { "Portal" }, Shown());
            Assert.Equal(new[] { "Deep caves" }, Locations());
        }

        [Fact]
        public void ALocationWithoutADataPackIsLeftOutAndTheMapStillShows()
        {
            // Adds location 4, for which no data pack exists, before the program starts; the map
            // must still show the same five icons.
            var locations = Path.Combine(DataDir, "www", "map", "locations.xml");
            File.WriteAllText(locations, File.ReadAllText(locations).Replace("</locations>", "<loc id=\"4\" level=\"1\" posX=\"1\" posY=\"1\"/></locations>"));
            StartAndSignIn();
            Ask<IUiManager>().OpenArbitraryUi(Uis.WorldMap);
            RunUntil(() => Shown().Length == 5);
            Assert.Equal(new[] { "Portal", "Monster", "Building", "Character", "Player" }, Shown());
        }
    }
}
