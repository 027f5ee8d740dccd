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
            RunUntil(() => Find("Objects/Tavern 12") != null);
            var dump = EngineLoop.Dump();
            Assert.Contains("Locations/Grid/Backgrounds  tiles: 00000001 x1, 00000002 x1, 00000003 x1", dump);
            // The hex cells the hero may enter: those of the three locations, less the one kept for dwarves.
            Assert.Contains("Locations/Grid/Cells  tiles: hexagon x387", dump);
            Assert.Contains("Locations/LocationTitle  \"Main square\"", dump);
            Assert.Contains("Locations/Actors/Rat/labelField  \"Rat [2]\"", dump);
            Assert.Contains("Locations/BattleIndicators/BattleIndicator(Clone)/enemies  \"1\"", dump);
            Assert.Equal(new Vector2Int(6, 5), HeroCell);
        }
    }
}
