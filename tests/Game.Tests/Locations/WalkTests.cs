/*
 * Moves the hero by console clicks on grid cells. It checks the hero's cell, the text on screen
 * and the location file the server saves. From the start at (6,5), the hero walks to a reachable
 * cell, stops beside a locked cell, is refused a cell whose level is too high, and crosses into
 * the next location.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Locations
{
    public class WalkTests : LocationsTest
    {
        private void ClickCell(int x, int y) => Command($"click {Map}Grid/Cells {x},{y}");

        [Fact]
        public void ClickingACellWalksTheHeroThereCellByCellAndTheServerKeepsItsPlace()
        {
            EnterMap();
            ClickCell(10, 7);
            RunUntil(() => HeroCell == new Vector2Int(10, 7));
            Assert.Contains("cell=\"10,7\"", File.ReadAllText(Path.Combine(DataDir, "locations", "hero.xml")));
        }

        [Fact]
        public void ALockedCellIsNeverEnteredAndTooHighALevelIsRefusedWithItsMessage()
        {
            EnterMap();
            // (8,5) is locked: the path stops beside it.
            ClickCell(8, 5);
            // Waiting for the first step proves the walk began; the sixty frames after it give the
            // hero time to pass (7,5) if the path allowed it.
            RunUntil(() => HeroCell != new Vector2Int(6, 5));
            Frames(60);
            Assert.Equal(new Vector2Int(7, 5), HeroCell);

            ClickCell(11, 8);
            RunUntil(() => Shown("MessageDisplay") == "Your level is too low to go there.");
            Frames(30);
            // Staying on (7,5) after the refusal shows the refused click started no walk.
            Assert.Equal(new Vector2Int(7, 5), HeroCell);
        }

        [Fact]
        public void WalkingIntoTheNextLocationChangesTheLocationAndLoadsTheLocationsAroundIt()
        {
            EnterMap();
            ClickCell(14, 5);
            RunUntil(() => HeroCell == new Vector2Int(14, 5), 20);
            RunUntil(() => Find("LocationTitle").GetComponent<TMPro.TMP_Text>().text == "East road");
            Assert.Equal("East road", EngineLoop.FindPath("HUD/LocationNameplate/locationNameTextField").GetComponent<TMPro.TMP_Text>().text);
            // Far field (location 5) is beside East road only.
            RunUntil(() => EngineLoop.Dump().Contains("00000005 x1"));
            Assert.Contains("location=\"2\" cell=\"1,5\"", File.ReadAllText(Path.Combine(DataDir, "locations", "hero.xml")));
        }
    }
}
