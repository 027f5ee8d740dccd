/*
 * Holds what is known about one location: its id, grid coordinates, cell data, texture and hidden
 * flags, the objects placed in it, and per-cell lookups for passability, safety, viscosity, level
 * and allowed races.
 */
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons
{

    public class LocationData
    {
        public int     Id                   { get; set; }
        public Vector2Int LocationCoordinates  { get; set; }
        public CellData[] CellsDatas           { get; set; }
        public bool       IsTextureLossless    { get; set; }

        public bool IsHidden { get; set; }

        public List<LocationsObjectData>  LocationsObjects            { get; } = new List<LocationsObjectData>();

        /// <summary>
        /// Each lookup below is keyed by a cell's position inside the location, not by its global
        /// cell. Each is created with the object, so it is never null. A cell with no entry simply
        /// has no value recorded.
        /// </summary>
        public Dictionary<Vector2Int, Passability> CellInLocationToPassability     { get; } = new Dictionary<Vector2Int, Passability>();
        public Dictionary<Vector2Int, bool>        CellInLocationToSafety           { get; } = new Dictionary<Vector2Int, bool>();
        public Dictionary<Vector2Int, byte>        CellInLocationToViscosity        { get; } = new Dictionary<Vector2Int, byte>();
        public Dictionary<Vector2Int, byte>        CellInLocationToLevel            { get; } = new Dictionary<Vector2Int, byte>();
        public Dictionary<Vector2Int, List<Races>> CellInLocationToAllowedRaces    { get; } = new Dictionary<Vector2Int, List<Races>>();
    }

}
