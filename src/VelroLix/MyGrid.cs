/*
 * Places child transforms on cells of a Unity Grid and tracks them in two maps that must stay in
 * step: cell to list of children and child to cell. PlaceOnGrid parents, positions and scales the
 * child; UpdatePositionOnGrid only rewrites the bookkeeping and leaves the transform where it is;
 * removal detaches the child from both maps and returns its GameObject. Removing a whole cell
 * suppresses the per-child notification and raises _onGridUpdated once at the end.
 * Cell-to-position conversion shifts even rows on hexagon layouts and shifts by half a cell on
 * other layouts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Tilemaps;

namespace VelroLix
{
    public class MyGrid : MonoBehaviour
    {
        [SerializeField] private Grid _grid;
        [SerializeField] private bool _showMark;
        [SerializeField] private Vector2Int _markPosition;
        /// <summary>
        /// Raised after a placement and after removals; UpdatePositionOnGrid does not raise it.
        /// </summary>
        [SerializeField] private UnityEvent _onGridUpdated = new UnityEvent();

        /// <summary>
        /// A cell's list is created on first use and stays in the map even after it empties.
        /// </summary>
        Dictionary<Vector2Int, List<Transform>> _childrenByCoordinates = new Dictionary<Vector2Int, List<Transform>>();
        /// <summary>
        /// Reverse index: a child appears here exactly when it is in its cell's list, and each
        /// child holds only one cell.
        /// </summary>
        Dictionary<Transform, Vector2Int> _coordinatesByChildren = new Dictionary<Transform, Vector2Int>();
        [SerializeField] private Color _markColor = Color.white;

        public Vector3 CellSize { get => _grid.cellSize; }
        /// <summary>
        /// True outside a bulk RemoveFromGrid(coords) call, so single removals notify listeners and
        /// bulk ones do not per child.
        /// </summary>
        bool _gridUpdateNeedsToBeInvoked = true;

        #region _coordinatesByChildren && _childrenByCoordinates

        public bool ContainsChildAtCoordinates(Vector2Int coords, Transform obj) => _coordinatesByChildren.ContainsKey(obj);
        /// <summary>
        /// Looks up the child index only, so the answer does not depend on the child's current
        /// cell.
        /// </summary>
        public bool ContainsChild(Transform obj) => _coordinatesByChildren.ContainsKey(obj);

        // Add object to grid.
        public void PlaceOnGrid(Vector2Int coords, Transform obj)
        {
            // --- first, control errors
            // check coordinates bundle
            if (_coordinatesByChildren.ContainsKey(obj))
                throw new ApplicationException($"MyGrid: PlaceOnGrid - _coordinatesByChildren already contains that children with coordinatess ({_coordinatesByChildren[obj]}).");

            // Creates the cell's list on first use, so a placement at fresh coordinates works
            // without setup.
            if(!_childrenByCoordinates.ContainsKey(coords))
                _childrenByCoordinates.Add(coords, new List<Transform>());

            List<Transform> listOfChildren = _childrenByCoordinates[coords];

            if (listOfChildren.Contains(obj))
                throw new ApplicationException($"MyGrid: PlaceOnGrid - _childrenByCoordinates already contains that children on coords ({coords}).");

            // Reparents under this grid before positioning, since the position below is in this
            // transform's local space.
            obj.SetParent(transform);
            Vector3 newDisplayPos = GetLocalPositionOfGridCoords(coords);

            obj.localPosition = newDisplayPos;
            // Scales the object to one cell, e.g. cellSize (2, 1, 1) stretches a unit-sized object
            // to fill a 2 by 1 cell.
            obj.localScale = _grid.cellSize;
            listOfChildren.Add(obj); // save by grid coordinates
            // Both maps are written only after every check passes, so a failed placement leaves
            // them untouched.
            _coordinatesByChildren.Add(obj, coords); // save by children
            
            _onGridUpdated.Invoke();
        }

        /// <summary>
        /// Throws for a child never placed or already removed, instead of returning a default cell.
        /// </summary>
        internal Vector2Int GetGridCoordinates(Transform child)
        {
            if (!_coordinatesByChildren.ContainsKey(child)) throw new ApplicationException($"MyGrid: GetGridCoordinates(transf) - there's no such a child - ({child.name})!");
            return _coordinatesByChildren[child];
        }

        // Move object to new coordinates on grid.
        public void UpdatePositionOnGrid(Transform child, Vector2Int newGlobalCoordinates)
        {
            // Moves only the record of the child; its localPosition is not changed, so callers
            // position it separately.
            if (!_coordinatesByChildren.ContainsKey(child)) 
                throw new ApplicationException($"MyGrid: UpdatePositionOnGrid(transf) - can't remove what's not in there ({child.name})!");

            Vector2Int coordinates = _coordinatesByChildren[child];
            if (!_childrenByCoordinates.ContainsKey(coordinates)) throw new ApplicationException($"MyGrid: UpdatePositionOnGrid(transf) - something very wrong happen, _coordinatesByChildren contains child ({child.name}), but _childrenByCoordinates doesn't even contain such coordinates ({coordinates})!");

            List<Transform> listOfChildren = _childrenByCoordinates[coordinates];
            if (!listOfChildren.Contains(child)) throw new ApplicationException($"MyGrid: UpdatePositionOnGrid(transf) - _coordinatesByChildren contains child ({child.name}), but listOfChildren by coordinates ({coordinates}) doesn't!");

            // Removing before re-adding keeps one entry per child even when the new coordinates
            // equal the old ones.
            listOfChildren.Remove(child);
            _coordinatesByChildren[child] = newGlobalCoordinates;
            if (!_childrenByCoordinates.ContainsKey(newGlobalCoordinates))
                _childrenByCoordinates.Add(newGlobalCoordinates,new List<Transform>());
            listOfChildren = _childrenByCoordinates[newGlobalCoordinates];
            listOfChildren.Add(child);
        }

        // Remove objects from grid and from their children.
        public GameObject[] RemoveFromGrid(Vector2Int coordinates)
        {
            // Null means these coordinates were never used; a cell that once held children and is
            // now empty returns an empty array instead.
            if (!_childrenByCoordinates.ContainsKey(coordinates)) return null;
            else
            {
                List<Transform> listOfChildren = _childrenByCoordinates[coordinates];
                GameObject[] gameObjects = new GameObject[listOfChildren.Count];
                int i = 0;
                // Turns off per-child notification so removing n children raises _onGridUpdated
                // once instead of n times.
                _gridUpdateNeedsToBeInvoked = false;
                while (listOfChildren.Count > 0) gameObjects[i++] = RemoveFromGrid(listOfChildren[0]);
                _gridUpdateNeedsToBeInvoked = true;
                // Raised even when the cell was already empty, since the array is then simply zero
                // length.
                _onGridUpdated.Invoke();
                return gameObjects;
            }
        }

        // Remove singe object from grid.
        public GameObject RemoveFromGrid(Transform child)
        {
            // The three checks mirror UpdatePositionOnGrid: the child must be indexed and present
            // in the list of its recorded cell.
            if (!_coordinatesByChildren.ContainsKey(child))
                throw new ApplicationException($"MyGrid: RemoveFromGrid(transf) - can't remove what's not in there ({child.name})!");

            Vector2Int coordinates = _coordinatesByChildren[child];
            if (!_childrenByCoordinates.ContainsKey(coordinates)) throw new ApplicationException($"MyGrid: RemoveFromGrid(transf) - something very wrong happen, _coordinatesByChildren contains child ({child.name}), but _childrenByCoordinates doesn't even contain such coordinates ({coordinates})!");

            List<Transform> listOfChildren = _childrenByCoordinates[coordinates];
            if (!listOfChildren.Contains(child)) throw new ApplicationException($"MyGrid: RemoveFromGrid(transf) - _coordinatesByChildren contains child ({child.name}), but listOfChildren by coordinates ({coordinates}) doesn't!");

            // The child leaves both maps but stays parented to this grid; the returned GameObject
            // is the caller's to destroy or reuse.
            _coordinatesByChildren.Remove(child);
            listOfChildren.Remove(child);
            // Skipped during a bulk removal, which raises the event once itself.
            if (_gridUpdateNeedsToBeInvoked) _onGridUpdated.Invoke();
            return child.gameObject;
        }

        #endregion

        #region Расчёт координат в привязке к системе координат тайлов
        // This function is named GetLocalPositionOfGridCoords because 
        // each client is asking "Hey, where should I place such specifically looking object in my tilemap!?"
        // server don't have a clue

        public Vector3 GetLocalPositionOfGridCoords(Vector2Int coords, bool shiftHalfSize = true)
        {
            // On hexagon layouts, even rows are pushed one cell right, e.g. coords (2, 4) become
            // cell (3, 4) while (2, 3) stays as is.
            if (_grid.cellLayout == GridLayout.CellLayout.Hexagon)
            {
                // Hexes are offset to make them appear to be in correct relations
                if (coords.y % 2 == 0)
                {
                    coords.x += 1;
                }
            }


            // The grid converts the possibly shifted cell, with z fixed at 0, to a position in the
            // grid's local space.
            Vector3 pos = _grid.CellToLocal(new Vector3Int(coords.x, coords.y, 0));
			if (shiftHalfSize) {
				if (_grid.cellLayout != GridLayout.CellLayout.Hexagon) {
    				// Rectangular and other non-hexagon layouts add half a cell to the position
    				// CellToLocal returns, e.g. cellSize (1, 1, 0) adds (0.5, 0.5, 0); hexagon
    				// positions are used without this shift.
    				pos += _grid.cellSize  * 0.5f;
                }
            }
            return pos;
        }

        /// <summary>
        /// Converts the local result to world space through this object's transform, so the grid's
        /// own position, rotation and scale apply.
        /// </summary>
        public Vector3 GetGlobalPositionOfGridCoords(Vector2Int coords, bool shiftHalfSize = true) 
            => transform.TransformPoint(GetLocalPositionOfGridCoords(coords, shiftHalfSize));
        #endregion
    }
}
