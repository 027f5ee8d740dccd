using System;
using Game.Tests.Login;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.PlayerData;
using Start;
using UnityEngine;
using UnityEngine.Engine;

namespace Game.Tests.Locations
{
    /// <summary>
    /// The program signed in as hero in the map's state (MainSquare), against the stand-in's locations server.
    /// </summary>
    public abstract class LocationsTest : LoginTest
    {
        protected const string Map = "Locations/";

        /// <summary>
        /// The current player as 169's provider will give it (PENDING(169): registered here until helper i9a's
        /// implementation lands; then the program has it and this goes).
        /// </summary>
        protected static readonly IPlayerModel Player = Fake<IPlayerModel>.Of(("Level", _ => 5), ("Nickname", _ => "hero"), ("Race", _ => Races.Human));

        protected void EnterMap()
        {
            StartProgram(() => Boot.Registry.Register(Fake<ICurrentPlayerModelProvider>.Of(("GetPlayerModel", _ => Player))));
            SignIn("hero", "hero123");
            RunUntil(() => Find("Actors/hero") != null && Find("Actors/Rat") != null, 20);
        }

        protected static GameObject Find(string path) => EngineLoop.FindPath(Map + path);

        /// <summary>The global cell the hero's actor stands on.</summary>
        protected static Vector2Int HeroCell
        {
            get
            {
                var grid = Find("Grid").GetComponent<Grid>();
                return (Vector2Int)grid.WorldToCell(Find("Actors/hero").transform.position);
            }
        }
    }
}
