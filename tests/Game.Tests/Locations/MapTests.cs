/*
 * Signs in and waits until the engine's scene dump holds every expected line together: tile
 * counts, the tavern object, the title, the rat's label and the battle indicator. It then checks
 * that the hero starts on cell (6,5).
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Engine;
using Xunit;

namespace Game.Tests.Locations
{
    public class MapTests : LocationsTest
    {
        [Fact]
        public void AfterSignInTheMapConnectsLoadsTheLocationAndShowsItsCellsObjectsAndActors()
        {
            EnterMap();
            var expected = new[]
            {
                "Locations/Grid/Backgrounds  tiles: 00000001 x1, 00000002 x1, 00000003 x1",
                // The hex cells the hero may enter: those of the three locations, less the one kept for dwarves.
                "Locations/Grid/Cells  tiles: hexagon x387",
                "Locations/Objects/Tavern 12",
                "Locations/LocationTitle  \"Main square\"",
                "Locations/Actors/Rat/labelField  \"Rat [2]\"",
                "Locations/BattleIndicators/BattleIndicator(Clone)/enemies  \"1\""
            };
            // The dump is taken afresh on each check, so the wait ends once all lines are present,
            // in any order.
            RunUntil(() => expected.All(EngineLoop.Dump().Contains));
            Assert.Equal(new Vector2Int(6, 5), HeroCell);
        }
    }
}
