/*
 * Positions an orthographic camera over a grid, either on the cell named by a status command or
 * following the running player actor's transform. Awake registers the component with
 * LocationsConvergence. Start waits one frame, then subscribes to the map-scale setting and to a
 * late-update callback. Level data must arrive before commands can move the camera, and a reset
 * discards it. Each late update resizes the camera when needed, adds a smoothed Ctrl+Alt mouse pan
 * and snaps the position to whole units plus a half-unit offset.
 */
namespace Prividex.Code.Modules.Locations.Viewport
{
    using Prividex.Code.Modules.Locations.Actors.Abstractions;
    using Prividex.Code.Modules.Locations.Commons;
    using Prividex.Code.Common.EnumsAndConstants;
    using Prividex.Code.Common.Interfaces.Settings;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using UnityEngine;
    using Abstractions;
    using CommandsTyped = Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
    using Prividex.Code.Modules.Locations.Main.Abstractions;
    using Prividex.Code.Modules.MainConvergenceShortcut;
    using com.rensavik.Unity.MyUpdate.Abstractions;
    using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
    using Prividex.Code.Modules.Locations.EmergencyCatapulta.Abstractions;

    internal class LocationsViewport : MonoBehaviour, ILocationsViewport, ILocationsResetHandler, ILocationsLevelDataHandler  ,ILocationsCurrentPlayerActorRunResponder, ILocationsCurrentPlayerActorShutdownResponder, ILocationsIncomingCommandHandler<CommandsTyped.CommandStatus>
    {
        [SerializeField]
        private Grid locationsGrid;

        [SerializeField]
        private Camera cameraa;

        /// <summary>
        /// Scales the Ctrl+Alt pan; with a factor of 1, a mouse at the right edge pans half a view
        /// width.
        /// </summary>
        [SerializeField]
        private float panoramicRangeFactor;

        /// <summary>
        /// Each update closes 1/factor of the gap to the target pan; with 4, a quarter of the
        /// remaining distance.
        /// </summary>
        [SerializeField]
        [Range(1.0f, 100.0f)]
        private float panoramicSmoothFactor;



        private float cameraSize;

        /// <summary>
        /// The current size is compared with the freshly read new size to detect a resize.
        /// </summary>
        private int currentScreenWidth;
        private int currentScreenHeight;

        private int newScreenWidth;
        private int newScreenHeight;


        private Transform cameraTransform;

        private int pendingLocationId;

        private LocationsLevelData locationsLevelData;

        private Vector3 modelPositionWorld;

        private bool isLevelDataLoaded;

        private Transform trackingTransform;

        /// <summary>
        /// Half-unit shift per axis, applied when that screen dimension is odd.
        /// </summary>
        private Vector3 offset;

        private float mapScale;

        private bool hasMapScaleChanged;

        private Vector3 lastPosition;

        /// <summary>
        /// Target pan, rebuilt from zero on every update; panoramicOffsetReal eases toward it.
        /// </summary>
        private Vector3 panoramicOffsetProjected;

        private Vector3 panoramicOffsetReal;

        public bool IsWorking { get; private set; }

        public event Action OnWorkStarted;

        public event Action OnWorkStopped;

        public Camera GetCamera() => cameraa;

        private void Awake()
        {
            LocationsConvergence.Register(this);
        }

        private void OnDestroy()
        {
            LocationsConvergence.Unregister(this);
        }

        private IEnumerator Start()
        {
            cameraTransform = cameraa.transform;

            //Task: let all the other scripts initialize
            yield return null;

            ISettings settings = MainConvergence.Ask<ISettings>();
            settings.AddSettingChangeHandler(FloatSettings.MapScale, SetMapScale);
            SetMapScale(settings.GetSetting(FloatSettings.MapScale));


            // Forces the next UpdateCamera to recompute the orthographic size.
            hasMapScaleChanged = true;

            MainConvergence.Ask<IMyUpdateRegistry>().RegisterLateUpdateFunction(MyLateUpdate);
        }

        private void SetMapScale(float value)
        {
            // The setting is inverted, so a setting of 0.25 gives 0.75, which the size formula
            // turns into a factor of 1.25.
            mapScale = 1f - value;
            hasMapScaleChanged = true;
        }


        public void HandleLocationsReset()
        {
            isLevelDataLoaded = false;

            // OnWorkStopped fires only on a transition out of working.
            if (IsWorking)
            {
                IsWorking = false;
                OnWorkStopped?.Invoke();
            }
        }

        public void HandleLocationsLevelData(LocationsLevelData levelData)
        {
            isLevelDataLoaded = true;
            locationsLevelData = levelData;
        }

        public void HandleIncomingCommand(CommandsTyped.CommandStatus command)
        {
            // Commands that arrive before level data are ignored.
            if (!isLevelDataLoaded)
            {
            }
            else
            {
                LocationData locationData = Array.Find(locationsLevelData.Locations, location => location.Id == command.LocationId);

                // An unknown location id ejects and leaves the camera where it is.
                if (locationData == null)
                {
                    LocationsConvergence.Ask<IEmergencyCatapulta>().EjectEject();
                    return;
                }

                Vector2Int coordinates = locationData.LocationCoordinates;

                Vector2Int cellInLevel = coordinates;
                // If CellsPerLocation were (8, 8), coordinates (2, 1) become (16, 8); adding cell
                // (3, 5) gives level cell (19, 13).
                cellInLevel.Scale(LocationsConstants.CellsPerLocation);

                cellInLevel = cellInLevel + command.CellInLocation;

                Vector3 cellPositionWorld = locationsGrid.GetCellCenterWorld((Vector3Int)cellInLevel);

                // Keeps the camera's own z, so only x and y follow the cell.
                modelPositionWorld = new Vector3(cellPositionWorld.x, cellPositionWorld.y, cameraTransform.position.z);

                // A new command while already working sends stop, then start, so listeners see one
                // pair per target; IsWorking stays true.
                if (IsWorking)
                {
                    OnWorkStopped?.Invoke();
                }
                else
                {
                    IsWorking = true;
                }
                


                // Places the camera now instead of waiting for the late update.
                UpdateCamera();

                //NOTE: it has to be placed after all changes in cameraTransform.position so the IsWorking won't be encumbered by unnecessary triggering.
                OnWorkStarted?.Invoke();
            }
        }





        private void MyLateUpdate()
        {
            UpdateCamera();
        }

        private void UpdateCamera()
        {
            newScreenWidth = Screen.width;
            newScreenHeight = Screen.height;

            panoramicOffsetProjected.Set(0f, 0f, 0f);

            // Size is recomputed only on a map-scale change or a screen resize.
            if (!hasMapScaleChanged && currentScreenWidth == newScreenWidth && currentScreenHeight == newScreenHeight)
            {

            }
            else
            {
                // For example, a width of 1921 gives an x shift of 0.5.
                offset = new Vector3(Screen.width % 2 == 0 ? 0f : 0.5f, Screen.height % 2 == 0 ? 0f : 0.5f);
                // Height 1080 with mapScale 0.5 gives 540 × 1.0 = 540.
                cameraSize = (newScreenHeight / 2f) * (0.5f + mapScale);
                cameraa.orthographicSize = cameraSize;

                currentScreenHeight = newScreenHeight;
                currentScreenWidth = newScreenWidth;
            }


            if (trackingTransform != null)
            {
                Vector3 trackingPosition = trackingTransform.position;

                // The tracked position overrides a command-set target only once the actor moves.
                if (trackingPosition != lastPosition)
                {
                    modelPositionWorld = new Vector3(trackingPosition.x, trackingPosition.y, cameraTransform.position.z);
                    lastPosition = trackingPosition;
                }

                // When the keys are released, the target returns to zero and the real pan eases
                // back.
                if (Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.LeftAlt))
                {
                    Vector2 screenMousePosition = new Vector2(Input.mousePosition.x - Screen.width / 2f,
                            Input.mousePosition.y - Screen.height / 2f);

                    // While the mouse is inside the window, each proportion lies within −0.5 to
                    // 0.5.
                    Vector2 screenMousePositionProportion = new Vector2(screenMousePosition.x / Screen.width,
                            screenMousePosition.y / Screen.height);

                    // X spans the full view width (size × 2 × aspect). Y uses only the size, which
                    // is half the view height. At the right edge with factor 1, size 540 and
                    // aspect 16/9, the pan is 960.
                    panoramicOffsetProjected += new Vector3(
                            screenMousePositionProportion.x * panoramicRangeFactor * cameraa.orthographicSize * 2 * cameraa.aspect,
                            screenMousePositionProportion.y * panoramicRangeFactor * cameraa.orthographicSize);
                }
            }

            Vector3 outgoingPanoramicOffsetVectorDiff = panoramicOffsetProjected - panoramicOffsetReal;


            panoramicOffsetReal += outgoingPanoramicOffsetVectorDiff / panoramicSmoothFactor;

            // Rounds to whole world units, then adds the odd-size half-unit shift.
            cameraTransform.position = Vector3Int.RoundToInt(modelPositionWorld + panoramicOffsetReal) + offset;
        }

        public void RespondToLocationsCurrentPlayerActorRun(ILocationsActor actor)
        {
            trackingTransform = actor.transform;
        }

        public void RespondToLocationsCurrentPlayerActorShutdown()
        {
            // Once tracking is cleared, the camera holds its last target until a command arrives.
            trackingTransform = null;
        }

    }
}
