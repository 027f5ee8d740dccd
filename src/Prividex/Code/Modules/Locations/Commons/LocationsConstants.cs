/*
 * Shared sizes and offsets used to lay out locations on the grid.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons
{

    public static class LocationsConstants
    {
        public const int LocationBackgroundImageExtrusionPixels = 4;

        /// <summary>
        /// LocationsUtils.GetLocationWorldRect uses this as the rectangle's width and height.
        /// </summary>
        public static readonly Vector2Int LocationBackgroundImageSize = new Vector2Int(780, 330);

        public const float PositionYZTranslationFactor = 0.0000002f;

        public const float LabelsOffsetZ = 0.0000001f;

        public const int NeighbourLocationsRadius = 1;

        /// <summary>
        /// Each location is a 13 by 10 block of cells, so CellsPerLocationCount is 130 and cell
        /// numbers run from 0 to 129.
        /// </summary>
        public static readonly Vector2Int CellsPerLocation = new Vector2Int(13, 10);

        public static int CellsPerLocationCount => CellsPerLocation.x * CellsPerLocation.y;

        public static readonly Vector3Int HexagonTileOffset  = new Vector3Int(0, 0, 0);
        public static readonly Vector3Int FootstepsTileOffset = new Vector3Int(0, 0, 1);
    }

}
