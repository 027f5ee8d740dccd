/*
 * Drives one grid-cell marker. Run copies the cell and location data from a RunData, turns on the
 * one optional marker object that matches the requested mode, and then refreshes a coordinates
 * hint through UnityEvents. The hint is shown only while ShowLocationHintToo is on, the location
 * id is non-zero and a format string is set; otherwise a hide event is raised once per change.
 * Toggling ShowLocationHintToo re-checks the hint against the data from the last Run.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.Locations.Interactions
{
    internal class LocationsGridCellIndicator : MonoBehaviour
    {
        [SerializeField] private GameObject cursorMove;
        [SerializeField] private GameObject cursorNoMove;
        [SerializeField] private GameObject cursorAttack;
        [SerializeField] private GameObject destinationMove;
        [SerializeField] private GameObject destinationAttack;
        [SerializeField] private UnityEvent onLocationHintShow;
        [SerializeField] private UnityEvent onLocationHintHide;
        [SerializeField] private UnityEvent<string> onLocationHintShowText;

        internal enum GridCellIndicatorModes
        {
            /// <summary>
            /// None, Unset and CursorPathfinding match none of the five marker objects, so SetMode
            /// turns all of them off for these modes.
            /// </summary>
            Unset, None, CursorMove, CursorNoMove, CursorAttack, DestinationMove, DestinationAttack, CursorPathfinding
        }

        internal struct RunData
        {
            internal GridCellIndicatorModes Mode { get; set; }
            internal int LocationId { get; set; }
            internal string LocationHintFormat { get; set; }
            internal Vector2Int GlobalCell { get; set; }
            internal Vector2Int CellInLocation { get; set; }
            internal int CellNumber { get; set; }
        }

        private GridCellIndicatorModes mode = GridCellIndicatorModes.Unset;
        /// <summary>
        /// Starts true so that the check in Awake raises onLocationHintHide once and the hint
        /// begins hidden.
        /// </summary>
        private bool isLocationHintShown = true;
        private bool showLocationHintToo = false;
        private string locationHintFormat;
        private int locationId;
        private Vector2Int cellInLocation;
        private int cellNumber;
        private Vector2Int globalCell;

        internal bool ShowLocationHintToo { get => showLocationHintToo; set { if (value != showLocationHintToo) { showLocationHintToo = value; CheckLocationHintDataAndGo(); } } }

        void Awake()
        {
            CheckLocationHintDataAndGo();
        }

        internal void Run(RunData runData)
        {
            locationId = runData.LocationId;
            locationHintFormat = runData.LocationHintFormat;
            globalCell = runData.GlobalCell;
            cellInLocation = runData.CellInLocation;
            cellNumber = runData.CellNumber;

            SetMode(runData.Mode);
            CheckLocationHintDataAndGo();
        }

        void CheckLocationHintDataAndGo()
        {
            // While the hint stays shown, every call raises both show events again, so the text
            // follows the latest cell.
            if (ShowLocationHintToo && locationId != 0 && locationHintFormat != null)
            {
                isLocationHintShown = true;
                onLocationHintShow.Invoke();
                // Example: cellInLocation (3,4), cellNumber 12 and globalCell (23,14) turn
                // %coords% into "3,4,12 (23,14)". A format without a token is passed on unchanged
                // for that token.
                onLocationHintShowText.Invoke(locationHintFormat.Replace("%locationId%", locationId.ToString()).Replace("%coords%", string.Format("{0},{1},{2} ({3},{4})", cellInLocation.x, cellInLocation.y, cellNumber, globalCell.x, globalCell.y)));
            } else if (isLocationHintShown)
            {
                isLocationHintShown = false;
                onLocationHintHide.Invoke();
            }
        }

        void SetMode(GridCellIndicatorModes value)
        {
            // A repeated mode is skipped, so Run with the same mode only refreshes the hint.
            // Because mode starts as Unset, the first call with any other mode always applies.
            if (value != mode)
            {
                mode = value;

                // Each marker is optional and a null one is skipped. At most one marker, the one
                // matching the mode, ends up active.
                if (cursorMove != null)
                {
                    cursorMove.SetActive(mode == GridCellIndicatorModes.CursorMove);
                }

                if (cursorNoMove != null)
                {
                    cursorNoMove.SetActive(mode == GridCellIndicatorModes.CursorNoMove);
                }

                if (cursorAttack != null)
                {
                    cursorAttack.SetActive(mode == GridCellIndicatorModes.CursorAttack);
                }
                
                if (destinationMove != null)
                {
                    destinationMove.SetActive(mode == GridCellIndicatorModes.DestinationMove);
                }

                if (destinationAttack != null)
                {
                    destinationAttack.SetActive(mode == GridCellIndicatorModes.DestinationAttack);
                }
            }
        }
    }
}
