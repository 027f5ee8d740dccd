/*
 * Keeps the pooled visual objects of each visible location in step with that location's level data
 * and its fetched data extension. Visibility changes drive it: when a location becomes visible,
 * its extension is fetched, and HandleLocationDataExtension creates, replaces or releases objects
 * through the factory when the reply arrives. When a location turns invisible, all its objects go
 * back to the factory. Each running object is held in two indexes, one by type id and object id
 * and one by location id, and every path that takes or returns an object updates both. Locations
 * flagged for periodic refresh are fetched again by a coroutine ten seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.CacheBreaking.Abstractions;
using Prividex.Code.Modules.ChatCommands.Abstractions;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.DataExtensionProvider.Abstractions;
using Prividex.Code.Modules.Locations.Main.Abstractions;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Objects {
    internal class LocationsObjects : MonoBehaviour, ILocationsResetHandler, ILocationsLevelDataHandler,
        IInteractableLocationsObjectUnderPointerResolver, ILocationsVisibilityChangeHandler,
        ILocationsAfterInitialVisibilityCalculationHandler, IReloadLocationsObjectsChatCommandResponder {
        [SerializeField] private AbstractConvergence mainConvergence;

        /// <summary>
        /// The factory, the data extension provider and the cache breakers come from this
        /// convergence, and the tweener comes from mainConvergence.
        /// </summary>
        [SerializeField] private AbstractConvergence locationsConvergence;

        [SerializeField] private Grid grid;

        [SerializeField] private LocationsLayersMapping layersMapping;

        private Transform cameraTransform;
        private Vector3 lastCameraPosition;
        private Vector2 lastCameraSize;

        private ILocationsDataExtensionProvider locationsDataExtensionProvider;
        private LocationsLevelData levelData;
        /// <summary>
        /// Caches each location's top-left world corner and is filled on first use by
        /// GetLocationWorldPosition.
        /// </summary>
        private Dictionary<int, Vector3> locationIdToWorldPosition;
        /// <summary>
        /// Keyed by (TypeId, Id), it holds the same objects as locationIdToObjects and is the set
        /// searched for pointer hits.
        /// </summary>
        private Dictionary<(int, int), LocationsObject> runningObjectByTwoIds;
        private Dictionary<int, HashSet<LocationsObject>> locationIdToObjects;
        /// <summary>
        /// Replies for ids outside this set are dropped.
        /// </summary>
        private HashSet<int> visibleLocationsIds;
        /// <summary>
        /// Holds ids whose extension flagged a periodic object since the last reload pass and is
        /// emptied at the end of each pass.
        /// </summary>
        private HashSet<int> locationsIdsForPeriodicReload;
        private ITweener tweener;

        private LocationsObjectsFactory factory;

        private WaitForSeconds periodicLocationsReloadDelay;
        /// <summary>
        /// It is null while no pass is pending, so at most one reload coroutine runs at a time.
        /// </summary>
        private Coroutine periodicReloadCoroutine;

        private ICacheBreakersProvider cacheBreakers;

        private void Awake() {
            mainConvergence.Register(this);
            locationsConvergence.Register(this);
        }

        /// <summary>
        /// The collections are created here, so visibility and extension callbacks are expected
        /// only after Start.
        /// </summary>
        private void Start() {
            periodicLocationsReloadDelay = new WaitForSeconds(10);
            locationIdToWorldPosition = new Dictionary<int, Vector3>();
            runningObjectByTwoIds = new Dictionary<(int, int), LocationsObject>();
            locationIdToObjects = new Dictionary<int, HashSet<LocationsObject>>();
            visibleLocationsIds = new HashSet<int>();
            locationsIdsForPeriodicReload = new HashSet<int>();

            factory = locationsConvergence.Ask<LocationsObjectsFactory>();
            locationsDataExtensionProvider = locationsConvergence.Ask<ILocationsDataExtensionProvider>();

            cacheBreakers = locationsConvergence.Ask<ICacheBreakersProvider>();

            tweener = mainConvergence.Ask<ITweener>();
        }

        /// <summary>
        /// With no level data, extension replies and reload passes are ignored until new data
        /// arrives, and running objects stay as they are.
        /// </summary>
        public void HandleLocationsReset() {
            levelData = null;
        }

        public void HandleLocationsLevelData(LocationsLevelData levelData) {
            this.levelData = levelData;
        }

        /// <summary>
        /// Converts the coordinates once per location id through the grid and returns the cached
        /// corner after that; entries are never removed here.
        /// </summary>
        private Vector3 GetLocationWorldPosition(LocationData locationData) {
            var has = locationIdToWorldPosition.TryGetValue(locationData.Id, out var worldPosition);
            if (!has) {
                worldPosition =
                    LocationsUtils.LocationCoordinatesToLocationWorldTopLeftCorner(locationData.LocationCoordinates,
                        grid);

                locationIdToWorldPosition.Add(locationData.Id, worldPosition);
            }

            return worldPosition;
        }

        /// <summary>
        /// Refetches every visible location, so objects whose data or cache breaker changed are
        /// rebuilt when the replies come back.
        /// </summary>
        public void RespondToReloadLocationsObjectChatCommand() {
            foreach (int locationId in visibleLocationsIds) {
                ReloadLocationExtension(locationId);
            }
        }

        public void HandleLocationVisibilityChange(int locationId, bool isNowVisible) {
            if (isNowVisible) {
                var added = visibleLocationsIds.Add(locationId);
                // A repeated visible notice for an already visible location does nothing.
                if (!added) return;

                // Removing the handler first keeps this callback from being registered twice for
                // the same location.
                locationsDataExtensionProvider.RemoveHandlerForLocation(locationId, HandleLocationDataExtension);
                locationsDataExtensionProvider.FetchDataExtensionForLocation(locationId,
                    HandleLocationDataExtension);
            }
            else {
                var removed = visibleLocationsIds.Remove(locationId);
                if (removed) {
                    locationsDataExtensionProvider.RemoveHandlerForLocation(locationId, HandleLocationDataExtension);
                }

                // Objects are released even when the id was not in the visible set, and the
                // emptied set stays in the dictionary to be reused.
                locationIdToObjects.TryGetValue(locationId, out var runningObjects);
                if (runningObjects != null) {
                    // Takes a snapshot because the set changes inside the loop.
                    var toRemove = runningObjects.ToArray();
                    foreach (var locationsObject in toRemove) {
                        runningObjects.Remove(locationsObject);
                        runningObjectByTwoIds.Remove((locationsObject.TypeId, locationsObject.Id));
                        factory.ReturnToFactory(locationsObject);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches every location that the initial calculation marked as visible a second time.
        /// </summary>
        public void HandleAfterInitialVisibilityCalculation() {
            foreach (int locationId in visibleLocationsIds) {
                ReloadLocationExtension(locationId);
            }
        }

        private void ReloadLocationExtension(int locationId) {
            locationsDataExtensionProvider.RemoveHandlerForLocation(locationId, HandleLocationDataExtension);
            locationsDataExtensionProvider.FetchDataExtensionForLocation(locationId,
                HandleLocationDataExtension);
        }

        /// <summary>
        /// Matches the objects of one location to a reply; replies that arrive after a reset or
        /// after the location turned invisible change nothing, and a visible id missing from level
        /// data throws.
        /// </summary>
        private void HandleLocationDataExtension(LocationDataExtensionRoot locationDataExtension) {
            if (levelData == null) return;

            var locationId = locationDataExtension.LocID;
            var isVisible = visibleLocationsIds.Contains(locationId);
            if (!isVisible) return;

            var locationData = System.Array.Find(levelData.Locations, data => data.Id == locationId);
            if (locationData == null) {
                throw new Exception($"Cannot find location data with id '{locationId}', sorry");
            }

            // location periodic object presence -> reload periodically
            if (locationDataExtension.LocPeriodObject?.Present == "1") {
                // A missing LocPeriodObject counts as absent, and only the exact string "1"
                // schedules a reload.
                locationsIdsForPeriodicReload.Add(locationId);

                // Ids flagged while a pass is pending join that pass instead of starting another.
                if (periodicReloadCoroutine == null) {
                    periodicReloadCoroutine = StartCoroutine(ReloadAction());
                }
            }

            locationIdToObjects.TryGetValue(locationId, out var objects);
            if (objects == null) {
                objects = new HashSet<LocationsObject>();
                locationIdToObjects.Add(locationId, objects);
            }

            // Collects every type listed in the reply, so the final loop can drop objects of types
            // no longer listed.
            var typeIds = new HashSet<int>();
            var delayFactor = 0;
            foreach (LocObjectType objectType in locationDataExtension.LocObjects.ListTypes) {
                int objectTypeId = objectType.TypeId;

                // objects are matched individually by type id and object id, so every object of each type is shown
                typeIds.Add(objectTypeId);

                var matchingData = locationData.LocationsObjects.FindAll(data => data.TypeId == objectTypeId);

                foreach (LocationsObjectData matching in matchingData) {
                    var cacheBreaker = cacheBreakers.GetLocationsObjectCacheBreaker(objectType.Hit_area);
                    runningObjectByTwoIds.TryGetValue((matching.TypeId, matching.Id), out var matchingRunningObject);

                    // A running object is kept only when its cache breaker, object data and type
                    // extension all still match; otherwise it is returned and rebuilt below with
                    // the current values.
                    if (matchingRunningObject != null &&
                        ((matchingRunningObject.CacheBreaker != cacheBreaker ||
                          !matchingRunningObject.CompareData(matching)) ||
                         !matchingRunningObject.CompareExtensionData(objectType))) {
                        objects.Remove(matchingRunningObject);
                        runningObjectByTwoIds.Remove((matchingRunningObject.TypeId, matchingRunningObject.Id));
                        factory.ReturnToFactory(matchingRunningObject);
                        matchingRunningObject = null;
                    }
                    if (matchingRunningObject == null) {
                        // For example, a relative position of (2.4, 3.6) with Z 0 plus a corner of
                        // (10, 20, 0) gives (12.4, 23.6, 0), which rounds to (12, 24, 0).
                        var locWorldPos = GetLocationWorldPosition(locationData);
                        var objWorldPosition = new Vector3(matching.WorldRelativePosition.x,
                            matching.WorldRelativePosition.y, matching.WorldRelativeZ) + locWorldPos;

                        var locationObjectRunData = new LocationsObjectRunData() {
                            // delay upon load so we don't have a wave of simultaneous animations
                            DelayFactor = delayFactor++ + UnityEngine.Random.Range(0, 11),

                            CacheBreaker = cacheBreaker,
                            Position = Vector3Int.RoundToInt(objWorldPosition),
                            LayersMapping = layersMapping,
                            LocationsObjectData = matching,
                            LocationsObjectDataExtension = objectType,
                            Tweener = tweener
                        };

                        // Takes the concrete LocationsObject so it can be stored in both indexes.
                        var locationsObject = factory.TakeFromFactoryInternal(locationObjectRunData);
                        runningObjectByTwoIds.Add((matching.TypeId, matching.Id), locationsObject);
                        objects.Add(locationsObject);
                    }
                }
            }

            // Only the type decides removal here, so an object whose type is still listed stays.
            var runningArray = objects.ToArray();
            foreach (LocationsObject runningObject in runningArray) {
                if (!typeIds.Contains(runningObject.TypeId)) {
                    objects.Remove(runningObject);
                    runningObjectByTwoIds.Remove((runningObject.TypeId, runningObject.Id));
                    factory.ReturnToFactory(runningObject);
                }
            }
        }

        /// <summary>
        /// Waits ten seconds and refetches the flagged ids that are still visible unless level data
        /// was cleared, then empties the flags and clears the handle so a later flagged reply
        /// starts a new pass.
        /// </summary>
        private IEnumerator ReloadAction() {
            yield return periodicLocationsReloadDelay;

            if (levelData != null) {
                foreach (var locationId in locationsIdsForPeriodicReload) {
                    // double check
                    if (visibleLocationsIds.Contains(locationId)) {
                        ReloadLocationExtension(locationId);
                    }
                }
            }

            locationsIdsForPeriodicReload.Clear();
            periodicReloadCoroutine = null;
        }

        /// <summary>
        /// Looks at all running objects, skips those with ActionId 0, and resolves hits by
        /// geometry.
        /// </summary>
        public ILocationsObject GetInteractableLocationsObjectUnderWorldPoint2D(Vector2 worldPoint2D) {
            return LocationsObjectUnderWorldPointStaticResolver.GetTopLocationsObjectUnderWorldPoint2D(
                runningObjectByTwoIds.Values,
                worldPoint2D, o => o.ActionId != 0, LocationsObjectUnderWorldPointStaticResolver.ResolverModes.Geometry);
        }
    }
}
