/*
 * Converts between location coordinates, global cells, cells within a location and cell numbers.
 * It also finds world positions and hex neighbours on a Unity Grid. A global cell splits into a
 * location part, found by floor division by the 13 by 10 block, and a remainder inside that
 * location.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons
{

    public static class LocationsUtils
    {
        /// <summary>
        /// Finds the location's first cell (its coordinates times 13 by 10) and takes that cell's
        /// floored world centre. It then shifts the centre left and up by half a floored cell size.
        /// For example, a 60 by 33 cell gives a shift of (-30, 16), because the halves use integer
        /// division.
        /// </summary>
        public static Vector3Int LocationCoordinatesToLocationWorldTopLeftCorner(Vector2Int locationCoordinates, Grid grid)
        {
            var cellOfLocation = Vector2Int.Scale(locationCoordinates, LocationsConstants.CellsPerLocation);

            var cellCenter = Vector3Int.FloorToInt(grid.GetCellCenterWorld((Vector3Int) cellOfLocation));
            var cellSize   = Vector3Int.FloorToInt(grid.cellSize);

            var translationVector = new Vector3Int(-cellSize.x / 2, cellSize.y / 2);
            var topLeftCorner = cellCenter + translationVector;
            return topLeftCorner;
        }

        /// <summary>
        /// Inverse of CellInLocationToCellNumber for 0 to 129. For example, 27 gives y = 27 / 13 =
        /// 2 and x = 27 - 26 = 1, so the cell is (1, 2).
        /// </summary>
        public static Vector2Int CellNumberToCellInLocation(int cellNumber)
        {
            int y = cellNumber / LocationsConstants.CellsPerLocation.x;
            int x = cellNumber - y * LocationsConstants.CellsPerLocation.x;

            return new Vector2Int(x, y);
        }

        public static int CellInLocationToCellNumber(Vector2Int cellInLocation)
        {
            return cellInLocation.y * LocationsConstants.CellsPerLocation.x + cellInLocation.x;
        }

        public static Vector2Int LocationCoordinatesToCellOfLocation(Vector2Int locationCoordinates)
        {
            return Vector2Int.Scale(locationCoordinates, LocationsConstants.CellsPerLocation);
        }

        /// <summary>
        /// Flooring rather than truncating keeps negative cells in the right location: x = -1 gives
        /// floor(-1 / 13) = -1, not 0.
        /// </summary>
        public static Vector2Int GlobalCellToLocationCoordinates(Vector2Int globalCell)
        {
            // I'm doing cells per location factor division to snap non-essential, irrelevant values to 0,
            // by the assumption that "LocationsConstants.CellsPerLocation" is big enough..

            return new Vector2Int(
                Mathf.FloorToInt((float) globalCell.x / LocationsConstants.CellsPerLocation.x),
                Mathf.FloorToInt((float) globalCell.y / LocationsConstants.CellsPerLocation.y)
            );
        }
        public static Vector2Int GlobalCellToCellOfLocation(Vector2Int globalCell)
        {
            return LocationCoordinatesToCellOfLocation(GlobalCellToLocationCoordinates(globalCell));
        }
        /// <summary>
        /// For cells small enough to convert to float exactly, the remainder falls in 0..12 by
        /// 0..9. For example, global (-1, 5) is location (-1, 0) with first cell (-13, 0), so the
        /// cell in the location is (12, 5).
        /// </summary>
        public static Vector2Int GlobalCellToCellInLocation(Vector2Int globalCell)
        {
            var locationCoordinates = GlobalCellToLocationCoordinates(globalCell);
            var cellOfLocation = LocationCoordinatesToCellOfLocation(locationCoordinates);
            return globalCell - cellOfLocation;
        }

        /// <summary>
        /// A Rect's y is its bottom edge, so the rectangle starts 330 below the top-left corner and
        /// spans 780 wide by 330 high.
        /// </summary>
        public static Rect GetLocationWorldRect(Vector2Int locationCoordinates, Grid grid)
        {
            var topLeftCorner = LocationCoordinatesToLocationWorldTopLeftCorner(locationCoordinates, grid);
            var rect = new Rect(
                topLeftCorner.x,
                topLeftCorner.y - LocationsConstants.LocationBackgroundImageSize.y,
                LocationsConstants.LocationBackgroundImageSize.x,
                LocationsConstants.LocationBackgroundImageSize.y
            );
            return rect;
        }


        /// <summary>
        /// Returns offset-row hex neighbours, listed clockwise from up. Even rows take their
        /// diagonals on the left and odd rows on the right. A negative odd y gives a remainder of
        /// -1, which is not 0, so it still uses the odd-row list.
        /// </summary>
        public static List<Vector2Int> GetCellNeighbours(Vector2Int cell)
        {
            if(cell.y % 2 == 0)
            {
                return new List<Vector2Int>
                {
                    cell + Vector2Int.up,
                    cell + Vector2Int.right,
                    cell + Vector2Int.down,
                    cell + Vector2Int.down + Vector2Int.left,
                    cell + Vector2Int.left,
                    cell + Vector2Int.up + Vector2Int.left
                };
            }
            else
            {
                return new List<Vector2Int>
                {
                    cell + Vector2Int.up,
                    cell + Vector2Int.up + Vector2Int.right,
                    cell + Vector2Int.right,
                    cell + Vector2Int.down + Vector2Int.right,
                    cell + Vector2Int.down,
                    cell + Vector2Int.left
                };
            }
        }
    }

}
