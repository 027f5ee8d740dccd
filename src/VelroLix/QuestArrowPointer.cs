/*
 * Chooses which quest waypoint the arrow points at and which of twelve direction sprites to show.
 * Point measures each waypoint's distance in hex units from the origin of the hero's active
 * location and keeps the nearest one. It publishes that waypoint's bot type through _arrowedArt
 * and sets both renderers from the angle between the two positions.
 */
using UnityEngine;

namespace VelroLix
{
    public class QuestArrowPointer : MonoBehaviour
    {
        [SerializeField] Sprite[] _sprites;
        [SerializeField] Sprite[] _highlightedSprites;

        [SerializeField] SpriteRenderer _standardRenderer;
        [SerializeField] SpriteRenderer _highlightRenderer;

        [SerializeField] IntReactiveStatefulValue _activeLocationId;
        [SerializeField] NewLocationGraphValue _mapGraph;

        [SerializeField] Vector2IntValue _globalCoordinates;

        [SerializeField] IntReactiveStatefulValue _arrowedArt;

        Waypoint _currentWaypoint;

        /// <summary>
        /// Returns without changing anything when there are no waypoints or no graph, or when the
        /// active location or its coordinates are not in the graph.
        /// </summary>
        internal void Point(Waypoint[] waypoints)
        {
            if (waypoints.Length == 0)
                return;
            if (_mapGraph.Value == null)
                return;
            if (!_mapGraph.Value.ContainsLocation(_activeLocationId.Value))
                return;
            Vector2Int currentLocationIDHeroStateStorage = _mapGraph.Value.GetLocationCoordinates(_activeLocationId.Value);
            if (!_mapGraph.Value.ContainsLocationServerCoordinates(currentLocationIDHeroStateStorage))
                return;

            int x2 = 0;
            int y2 = 0;

            if (_mapGraph.Value == null)
                return;

            NewLocationGraph.Cell cell = _mapGraph.Value.GetCellByCellGlobalCoordinates(_globalCoordinates.Value);

            Vector2Int serverHeroCoordinatesStateStorage = _mapGraph.Value.GetLocationServerCoordinates(currentLocationIDHeroStateStorage);
            // Origin of the hero's location in hex units: the location coordinates times the
            // number of hexagons per location on each axis.
            int y2Sum = serverHeroCoordinatesStateStorage.y * GlobalMapSettings.HexagonsPerLocationY;
            int x2Sum = serverHeroCoordinatesStateStorage.x * GlobalMapSettings.HexagonsPerLocationX;

            Waypoint nearestWayPoint = null;
            float minDst = float.MaxValue;

            for (int i = 0; i < waypoints.Length; i++) // Искать кратчайшее расстояние до отмеченных точек квеста
            {
                Waypoint wayPoint = waypoints[i];
                x2 = wayPoint.QuestWayLocX * GlobalMapSettings.HexagonsPerLocationX;
                y2 = wayPoint.QuestWayLocY * GlobalMapSettings.HexagonsPerLocationY;
                float distance = 0f;
                // A non-negative QuestWayCoords is a hex index inside the location, split into
                // column = index % HexagonsPerLocationX and row = index / HexagonsPerLocationX.
                // For example, with X hexes per row, 2X + 3 gives column 3, row 2. A negative
                // value leaves the waypoint at its location's origin.
                if (wayPoint.QuestWayCoords >= 0)
                {
                    x2 += wayPoint.QuestWayCoords % GlobalMapSettings.HexagonsPerLocationX;
                    y2 += wayPoint.QuestWayCoords / GlobalMapSettings.HexagonsPerLocationX;

                    int x_ = x2 - x2Sum;
                    int y_ = y2 - y2Sum;
                    distance = Mathf.Sqrt(Mathf.Pow(x_, 2) + Mathf.Pow(y_, 2));
                }
                else
                    distance = Mathf.Sqrt(Mathf.Pow(x2 - x2Sum, 2) + Mathf.Pow(y2 - y2Sum, 2));
                // The strict comparison keeps the earliest waypoint on ties. The search measures
                // from the hero's location origin, without the hero's own cell.
                if (distance < minDst)
                {
                    minDst = distance;
                    nearestWayPoint = wayPoint;
                }
            }

            x2 = nearestWayPoint.QuestWayLocX * GlobalMapSettings.HexagonsPerLocationX;
            y2 = nearestWayPoint.QuestWayLocY * GlobalMapSettings.HexagonsPerLocationY;

            // The hero's own cell offset is added only when the chosen waypoint names a cell. Cell
            // targets are then compared hex to hex, and location targets origin to origin.
            if (nearestWayPoint.QuestWayCoords >= 0)
            {
                x2Sum += cell.LocalCoordinates.x;
                y2Sum += cell.LocalCoordinates.y;

                x2 += nearestWayPoint.QuestWayCoords % GlobalMapSettings.HexagonsPerLocationX;
                y2 += nearestWayPoint.QuestWayCoords / GlobalMapSettings.HexagonsPerLocationX;
            }

            _currentWaypoint = nearestWayPoint;

            _arrowedArt.Publish(nearestWayPoint.QuestWayBotType);

            if (x2Sum != x2 || y2Sum != y2)
            {
                // Angle in degrees, between -180 and 180, of the vector from the waypoint position
                // to the hero position.
                float atang = Mathf.Atan2(y2Sum - y2, x2Sum - x2) / Mathf.PI * 180f;

                int directionIndex = getDirectionIndex(atang);

                _standardRenderer.sprite = _sprites[directionIndex];
                _highlightRenderer.sprite = _highlightedSprites[directionIndex];
            }
            else
            {
                // At the same position there is no direction to show, so both sprites are cleared.
                _standardRenderer.sprite = null;
                _highlightRenderer.sprite = null;
            }
        }

        /// <summary>
        /// Maps the angle to one of 12 sectors of 30 degrees, counterclockwise from 0: -15..15
        /// gives 0, 15..45 gives 1, around 180 gives 6, and -45..-15 gives 11. For example, 100
        /// degrees gives 3. Both sprite arrays must hold 12 sprites in that order.
        /// </summary>
        int getDirectionIndex(float angle)
        {
            int index = 0;
            if (angle > -15 && angle <= 15)
            {
                index = 1 + 0;
            }
            if (angle > 15 && angle <= 45)
            {
                index = 1 + 1;
            }
            if (angle > 45 && angle <= 75)
            {
                index = 1 + 2;
            }
            if (angle > 75 && angle <= 105)
            {
                index = 1 + 3;
            }
            if (angle > 105 && angle <= 135)
            {
                index = 1 + 4;
            }
            if (angle > 135 && angle <= 165)
            {
                index = 1 + 5;
            }
            if ((angle > 165 && angle <= 180) || (angle >= -180 && angle <= -165))
            {
                index = 1 + 6;
            }
            if (angle > -165 && angle <= -135)
            {
                index = 1 + 7;
            }
            if (angle > -135 && angle <= -105)
            {
                index = 1 + 8;
            }
            if (angle > -105 && angle <= -75)
            {
                index = 1 + 9;
            }
            if (angle > -75 && angle <= -45)
            {
                index = 1 + 10;
            }
            if (angle > -45 && angle <= -15)
            {
                index = 1 + 11;
            }
            return index - 1;
        }
    }
}
