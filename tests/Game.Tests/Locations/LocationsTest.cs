using System;
using Game.Tests.Login;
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

        protected void EnterMap()
        {
            StartProgram();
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
