/*
 * Keeps a registry of map locations, indexed both by id and by client grid coordinates, together
 * with a global index of their cells, and answers most per-location queries by forwarding to the
 * stored NewLocationInfo. The constructor starts two timers: every half second, locations flagged
 * NeedToLoadObjects are batched into one object-type request, and every ten seconds, locations
 * flagged NeedPeriodicReloads are batched into another; each answer is routed back to its location
 * by id. RegisterLocation and unregisterLocation keep the two location dictionaries, the two cell
 * dictionaries, the dirty list and the loaded list in step, subscribing to each location's dirty
 * and loaded streams. UploadLocation sends a dirty location's packed map and reloads the location
 * after a successful answer. The FindPath family runs a best-first search with a distance
 * heuristic over cells in staggered rows, limited to a rectangle around the origin.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using UniRx;
using UnityEngine;
using UnityEngine.Networking;
using Random = UnityEngine.Random;

namespace VelroLix
{
    /// <summary>
    /// Enumerating the graph yields the registered NewLocationInfo objects straight from
    /// _locationsById.
    /// </summary>
    public class NewLocationGraph : IEnumerable<NewLocationInfo>
    {
        /// <summary>
        /// Cookie sent with each upload PUT in UploadLocation.
        /// </summary>
        [RequireUnityObject("EditorCookieString")]
        StringValue _cookieString;
        /// <summary>
        /// When true, neither object request method contacts the server, and RegisterLocation lets
        /// a new id take over the coordinates of a location already registered there.
        /// </summary>
        [RequireUnityObject("IsEditorMode")]
        BoolReactiveStatefulValue _isEditor;
        /// <summary>
        /// Carries both the object-type GET requests and the upload PUT requests.
        /// </summary>
        [RequireUnityObject(null)]
        IHttpServer _server;
        /// <summary>
        /// Base address for object-type requests; it is unescaped and rewritten on every request,
        /// and the stored value is never changed.
        /// </summary>
        [RequireUnityObject("objecttypesXmlUrl")]
        StringValue _objecttypesXmlUrl;
        /// <summary>
        /// Receives errors from object-type requests and uploads through its Publish method.
        /// </summary>
        [RequireUnityObject("HttpException")]
        ExceptionReactiveStatelessValue _httpExceptions;

        /// <summary>
        /// Every entry here has a twin in _locationsByCoordinates, keyed by the same location's
        /// ClientCoordinates; register and unregister add and remove both together.
        /// </summary>
        Dictionary<int, NewLocationInfo> _locationsById = new Dictionary<int, NewLocationInfo>();
        Dictionary<Vector2Int, NewLocationInfo> _locationsByCoordinates = new Dictionary<Vector2Int, NewLocationInfo>();
        /// <summary>
        /// Maps each cell's GlobalCoordinates to the cell, for every registered location. The path
        /// search treats a coordinate missing here as unknown ground and never steps on it.
        /// </summary>
        Dictionary<Vector2Int, Cell> _cellsByGlobalCoordinate = new Dictionary<Vector2Int, Cell>();
        /// <summary>
        /// Reverse of _cellsByGlobalCoordinate. Cell overrides GetHashCode but not Equals, so a
        /// lookup here only matches the same Cell instance.
        /// </summary>
        Dictionary<Cell, Vector2Int> _globalCoordinatesByCells = new Dictionary<Cell, Vector2Int>();
        /// <summary>
        /// Holds one subscription to each registered location's IsDirtyObservable; it is disposed
        /// and removed when that location is unregistered.
        /// </summary>
        Dictionary<int, IDisposable> _dirtyLocCtsByLocIds = new Dictionary<int, IDisposable>();
        /// <summary>
        /// Ids of locations whose IsLoadedObservable last reported true. Contains checks before Add
        /// keep each id here at most once, so GetLoadedNeighboursCountOf counts each neighbour
        /// once.
        /// </summary>
        List<int> _locationsLoaded = new List<int>();
        /// <summary>
        /// Holds one subscription to each registered location's IsLoadedObservable; it is disposed
        /// on unregister.
        /// </summary>
        Dictionary<int, IDisposable> _isLoadedObservableCtsByLocIds = new Dictionary<int, IDisposable>();

        /// <summary>
        /// Mirrors, without duplicates, the registered locations whose dirty stream last reported
        /// true. Outside observers read it through DirtyLocations.
        /// </summary>
        ReactiveCollection<int> _dirtyLocations = new ReactiveCollection<int>();

        /// <summary>
        /// Shared scratch buffer for the comma-separated id list. Each request method clears it
        /// right after reading it, so the next call starts empty.
        /// </summary>
        StringBuilder _locIdsStringBuilder = new StringBuilder();

        IDisposable _periodicRefreshesCt;
        IDisposable _objectLoadingsCt;
        /// <summary>
        /// Holds only the latest object-type request subscription. Each new request of either kind
        /// overwrites it, so Deinitialize can dispose only that one.
        /// </summary>
        IDisposable _objectTypesLoadingCt;

        public bool IsUploading { get; internal set; }

        public int LoadedCount => _locationsLoaded.Count;

        /// <summary>
        /// An unknown id resolves to (0,0) through GetLocationCoordinates. It then counts the
        /// neighbours of whatever location sits at (0,0), or throws KeyNotFoundException if none
        /// does.
        /// </summary>
        public int GetLoadedNeighboursCountOf(int locationId) => GetLoadedNeighboursCountOf(GetLocationCoordinates(locationId));

        /// <summary>
        /// Counts the nonzero ids in the location's Neighbours list that also appear in
        /// _locationsLoaded; zero marks an empty slot, and a null list gives 0. For example,
        /// Neighbours [0, 5, 7] with loaded ids [5, 9] gives 1. Unregistered coordinates throw
        /// KeyNotFoundException. The scan is nested, so its cost grows with the number of
        /// neighbours times the number of loaded locations.
        /// </summary>
        public int GetLoadedNeighboursCountOf(Vector2Int coords)
        {
            var neighbours = _locationsByCoordinates[coords].Neighbours;

            if (neighbours == null) return 0;

            int loadedNeighboursCount = 0;

            for (int i = 0; i < neighbours.Count; i++)
            {
                if (neighbours[i] == 0) continue;

                for (int j = 0; j < _locationsLoaded.Count; j++)
                {
                    if (_locationsLoaded[j] == neighbours[i]) loadedNeighboursCount++;
                }
            }

            return loadedNeighboursCount;
        }

        public IReactiveCollection<int> DirtyLocations => _dirtyLocations;

        public IObservable<int> GetOnUnregsiter(int locId) => _locationsById[locId].OnUnregister;

        public bool ContainsLocation(int id) => _locationsById.ContainsKey(id);

        /// <summary>
        /// Starts a load only when the location is neither loaded nor loading, so repeated calls
        /// while a load is in flight do nothing.
        /// </summary>
        internal void LoadLocation(Vector2Int coords)
        {
            var loc = getLocation(GetLocationIdByLocationCoordinates(coords));
            if (!loc.IsLoaded && !loc.IsLoading) loc.Load();
        }

        public bool ContainsLocationAtCoordinates(Vector2Int coords) => _locationsByCoordinates.ContainsKey(coords);

        /// <summary>
        /// Throws KeyNotFoundException when no location is registered at these coordinates;
        /// otherwise it reports whether that location has server coordinates.
        /// </summary>
        public bool ContainsLocationServerCoordinates(Vector2Int coords) => _locationsByCoordinates[coords].ServerCoordinates.HasValue;

        public bool ContainsLocation(Vector2Int coordinstes) => _locationsByCoordinates.ContainsKey(coordinstes);

        public bool ContainsCellGlobalCoordinates(Vector2Int coordinate) => _cellsByGlobalCoordinate.ContainsKey(coordinate);

        public bool GetIsLoaded(int locationId) => _locationsById[locationId].IsLoaded;

        public bool GetIsLoading(int locationId) => _locationsById[locationId].IsLoading;

        public bool GetIsDirty(int locationId) => _locationsById[locationId].IsDirty;

        public bool GetIsUploading(int locationId) => _locationsById[locationId].IsUploading;

        public string GetLocationName(int locationId) => _locationsById[locationId].CurrentName;

        /// <summary>
        /// Throws when the location has no server coordinates, because Nullable.Value does; check
        /// ContainsLocationServerCoordinates first.
        /// </summary>
        public Vector2Int GetLocationServerCoordinates(Vector2Int coords) => _locationsByCoordinates[coords].ServerCoordinates.Value;

        /// <summary>
        /// Unlike the other id lookups, this one does not throw for an unknown id; it returns (0,0)
        /// instead.
        /// </summary>
        public Vector2Int GetLocationCoordinates(int locId) => _locationsById.ContainsKey(locId) ? _locationsById[locId].ClientCoordinates : new Vector2Int(0, 0);

        public int GetLocationIdByLocationCoordinates(Vector2Int coords) => _locationsByCoordinates[coords].Id;

        /// <summary>
        /// Throws KeyNotFoundException when the location has no cell at these local coordinates.
        /// </summary>
        public Cell GetCellByCellLocalCoordinates(int locationId, Vector2Int coords) => getLocation(locationId).CellsByLocalCoordinates[coords];

        public Cell GetCellByCellGlobalCoordinates(Vector2Int coordinate) => _cellsByGlobalCoordinate[coordinate];

        internal bool ContainsLocationObject(int locationId, uint id, uint typeId) => _locationsById[locationId].ContainsObject(id, typeId);

        internal IReadOnlyList<XmlModels.Location.Objects.Action> GetActions(int locationId) => getLocation(locationId).GetActions();

        internal bool ContainsObjectTypes(int locationId) => getLocation(locationId).ContainsObjectTypes();

        internal MapObjectsStruct GetLocationObject(int locationId, uint id, uint typeId) => _locationsById[locationId].GetObject(id, typeId);

        public IObservable<Unit> GetOnLoaded(int locationId) => getLocation(locationId).OnLoadedObservable;

        public IObservable<DateTime> GetBuildDate(int locationId) => getLocation(locationId).BuildDateObservable;

        public IObservable<IReadOnlyList<CellSurfaceType>> GetSurface(int locationId) => getLocation(locationId).SurfaceObservable;

        public IObservable<IReadOnlyList<CellRaceType>> GetBehaviour(int locationId) => getLocation(locationId).BehaviourObservable;

        public IObservable<byte[]> GetBackground(int locationId) => getLocation(locationId).BackgroundBinObservable;

        public IObservable<IReadOnlyList<MapTransitionsStruct>> GetTransitions(int locationId) => getLocation(locationId).TransitionsObservable;

        public IReadOnlyReactiveCollection<MapObjectsStruct> GetObjects(int locationId) => getLocation(locationId).ObjectsObservable;

        public IObservable<IReadOnlyList<int>> GetNeighboursObservable(int locationId) => getLocation(locationId).NeighboursObservable;

        public IReadOnlyList<int> GetNeightbours(int locationId) => getLocation(locationId).Neighbours;

        /// <summary>
        /// Counts the nonzero entries of the location's Neighbours list. For example, [3, 0, 0, 8]
        /// gives 2; a null list gives 0.
        /// </summary>
        public int GetNeightboursCount(int locationId)
        {
            var neighbours = getLocation(locationId).Neighbours;

            if (neighbours == null) return 0;

            int count = 0;

            for (int i = 0; i < neighbours.Count; i++)
                if (neighbours[i] != 0)
                    count++;

            return count;
        }

        public LocationIdXmlNodePairBoolPair GetObjectTypes(int locationId) => getLocation(locationId).ObjectTypes;

        public void SetLocationName(int locationId, string locationName) => getLocation(locationId).SetName(locationName);

        internal void SetNeighbour(int locationId, int index, int newVal) => getLocation(locationId).SetNeighbour(index, newVal);

        /// <summary>
        /// Builds a new object from an XML type description. Id is converted to uint, and Reload
        /// and No_quest become true when nonzero. The object id comes from the location's
        /// GetNextObjectId before the object is handed to the location.
        /// </summary>
        internal void AddObject(int locationId, XmlModels.Location.Objects.Type type)
        {
            var location = getLocation(locationId);
            var obj = new MapObjectsStruct();
            obj.Type = new MapObjectTypeStruct(type.Id.ToUInt32(), type.Name, type.HitAreaUrl, type.IconUrl, type.Title, type.Description, type.Reload.ToInt32() != 0, type.No_quest.ToInt32() != 0);
            obj.Id = location.GetNextObjectId();
            obj.LocationId = locationId;
            location.AddObject(obj);
        }

        internal void RemoveObject(int locationId, MapObjectsStruct removedObject)
        {
            var location = getLocation(locationId);
            location.RemoveObject(removedObject);
        }

        /// <summary>
        /// Shared lookup behind most accessors; an unregistered id throws KeyNotFoundException.
        /// </summary>
        ILocationInfo getLocation(int id) => _locationsById[id];

        /// <summary>
        /// Both timers start here and run until Deinitialize disposes them. Observable.Interval
        /// first fires one period after subscription, so the first batch of object requests goes
        /// out after half a second.
        /// </summary>
        public NewLocationGraph()
        {
            // requestAllObjectsPeriodic builds its URL without reading reloadOnly, so only the
            // &rp=1 postfix marks these ten-second requests.
            _periodicRefreshesCt = Observable.Interval(TimeSpan.FromSeconds(10)).Subscribe(_ =>
            {
                requestAllObjectsPeriodic(reloadOnly: true, postfix: "&rp=1");
            });
            _objectLoadingsCt = Observable.Interval(TimeSpan.FromSeconds(0.5)).Subscribe(_ =>
            {
                requestAllObjects();
            });
        }

        /// <summary>
        /// Stops the timers and the latest object request. Registered locations stay registered and
        /// keep their subscriptions until they are unregistered.
        /// </summary>
        public void Deinitialize()
        {
            _periodicRefreshesCt?.Dispose();
            _periodicRefreshesCt = null;
            _objectTypesLoadingCt?.Dispose();
            _objectTypesLoadingCt = null;
            _objectLoadingsCt?.Dispose();
            _objectLoadingsCt = null;
        }

        /// <summary>
        /// Collects every location still flagged NeedToLoadObjects and clears the flag. It then
        /// requests object types for all of them in one request, and hands the answer back per
        /// location through SetLoadedObjectTypes. The flags are cleared before anything is sent,
        /// and also in editor mode where no request is made, so a failed or skipped request does
        /// not queue those locations again.
        /// </summary>
        void requestAllObjects(Action onFinishCallback = null, bool reloadOnly = false, int objectId = -1, string postfix = null)
        {
            // The query is lazy: Any and the foreach each run it again. Clearing NeedToLoadObjects
            // inside the loop changes only the location objects, not the dictionary, so the
            // enumeration stays valid.
            var nonLoadedLocations = _locationsById.Where((kvp) => kvp.Value.NeedToLoadObjects).Select((kvp) => kvp.Value);

            // Returning here when nothing is flagged also keeps the trailing-comma removal below
            // from running on an empty builder.
            if (!nonLoadedLocations.Any()) return;

            foreach (var loc in nonLoadedLocations)
            {
                loc.NeedToLoadObjects = false;
                _locIdsStringBuilder.Append(loc.Id);
                _locIdsStringBuilder.Append(',');
            }

            // Drops the trailing comma, so ids 3 and 7 become "3,7".
            _locIdsStringBuilder.Remove(_locIdsStringBuilder.Length - 1, 1);

            var locationIdsString = _locIdsStringBuilder.ToString();
            _locIdsStringBuilder.Clear();

            if (!_isEditor.Value)
            {
                // The address is unescaped and cut before the first "&v=". Then "locationdata" is
                // replaced by "objecttype", and "&u=" plus the id list is appended. For example, a
                // base ending "locationdata?k=1&v=2" with ids 3 and 7 becomes
                // "objecttype?k=1&u=3,7".
                string url = UnityWebRequest.UnEscapeURL(_objecttypesXmlUrl.Value);

                if (url.Contains("&v=")) url = url.Split(new[] { "&v=" }, StringSplitOptions.None)[0];

                if (url.Contains("locationdata")) url = url.Replace("locationdata", "objecttype");

                string fullUrl = url + "&u=" + locationIdsString;

                // Optional parts are appended in a fixed order: "&r=1" when reloadOnly is set,
                // then "&o=" with the object id when it is zero or more, then the postfix.
                if (reloadOnly) fullUrl += "&r=1";
                if (objectId >= 0) fullUrl = string.Format("{0}&o={1}", fullUrl, objectId);

                if (!string.IsNullOrEmpty(postfix)) fullUrl += postfix;

                // Take(1) ends the subscription after the first answer. Transport errors go to
                // _httpExceptions and skip the callback.
                _objectTypesLoadingCt = _server.GetRequestStringObservable(fullUrl).Take(1).Subscribe(str =>
                {
                    XmlModels.Location.Objects.Root root = null;

                    try
                    {
                        // If parsing throws, the whole response is logged and root stays null, so
                        // no location is updated, but the callback below still runs.
                        root = str.ToXml<XmlModels.Location.Objects.Root>();
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Can't parse! " + str);
                    }

                    if (root != null && root.Location != null)
                    {
                        foreach (var loc in root.Location)
                        {
                            int locId = loc.LocID.ToInt32();

                            // Entries for ids that are not registered, for example ones
                            // unregistered while the request was in flight, are logged with the
                            // whole response and skipped.
                            if (!_locationsById.ContainsKey(locId))
                            {
                                Debug.LogError($"_locationsById doesn't contain {locId}!");

                                Debug.LogError("xml = " + str);
                            }
                            else
                                _locationsById[locId].SetLoadedObjectTypes(loc);
                        }
                    }

                    // Runs after a parsed, unparsable or empty answer alike, but not after a
                    // transport error.
                    onFinishCallback?.Invoke();
                }, _httpExceptions.Publish);
            }
        }

        /// <summary>
        /// Same request flow as requestAllObjects, but for locations flagged NeedPeriodicReloads,
        /// and answers go to SetPeriodicObjectTypes. The flag is not cleared here, so the same
        /// locations are requested on every ten-second tick while they stay flagged.
        /// </summary>
        void requestAllObjectsPeriodic(Action onFinishCallback = null, bool reloadOnly = false, int objectId = -1, string postfix = null)
        {
            var loadedLocations = _locationsById.Where((kvp) => kvp.Value.NeedPeriodicReloads).Select((kvp) => kvp.Key);

            if (!loadedLocations.Any()) return;

            foreach (var loc in loadedLocations)
            {
                _locIdsStringBuilder.Append(loc);
                _locIdsStringBuilder.Append(',');
            }

            _locIdsStringBuilder.Remove(_locIdsStringBuilder.Length - 1, 1);

            var locationIdsString = _locIdsStringBuilder.ToString();
            _locIdsStringBuilder.Clear();

            if (!_isEditor.Value)
            {
                string url = UnityWebRequest.UnEscapeURL(_objecttypesXmlUrl.Value);

                if (url.Contains("&v=")) url = url.Split(new[] { "&v=" }, StringSplitOptions.None)[0];

                if (url.Contains("locationdata")) url = url.Replace("locationdata", "objecttype");

                string fullUrl = url + "&u=" + locationIdsString;

                // There is no "&r=1" branch here; reloadOnly is accepted but not read.
                if (objectId >= 0) fullUrl = string.Format("{0}&o={1}", fullUrl, objectId);

                if (!string.IsNullOrEmpty(postfix)) fullUrl += postfix;

                // Overwrites the subscription kept from any earlier request of either kind.
                _objectTypesLoadingCt = _server.GetRequestStringObservable(fullUrl).Take(1).Subscribe(str =>
                {
                    XmlModels.Location.Objects.Root root = null;

                    try
                    {
                        root = str.ToXml<XmlModels.Location.Objects.Root>();
                    }
                    catch (Exception)
                    {
                        Debug.LogError("Can't parse! " + str);
                    }

                    if (root != null && root.Location != null)
                    {
                        foreach (var loc in root.Location)
                        {
                            int locId = loc.LocID.ToInt32();

                            if (!_locationsById.ContainsKey(locId))
                            {
                                Debug.LogError($"_locationsById doesn't contain {locId}!");

                                Debug.LogError("xml = " + str);
                            }
                            else
                                _locationsById[locId].SetPeriodicObjectTypes(loc);
                        }
                    }

                    onFinishCallback?.Invoke();
                }, _httpExceptions.Publish);
            }
        }

        /// <summary>
        /// Returns the ids of the eight locations around this one in client coordinates, in the
        /// order (x-1,y-1), (x,y-1), (x+1,y-1), (x-1,y), (x+1,y), (x-1,y+1), (x,y+1), (x+1,y+1). A
        /// slot with no registered location stays 0. An unknown id throws KeyNotFoundException.
        /// </summary>
        public int[] GetAllNeightboursOf(int locationId)
        {
            Vector2Int coordinates = _locationsById[locationId].ClientCoordinates;
            int[] neighbours = new int[8];

            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x - 1, coordinates.y - 1)))
                neighbours[0] = _locationsByCoordinates[new Vector2Int(coordinates.x - 1, coordinates.y - 1)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x, coordinates.y - 1)))
                neighbours[1] = _locationsByCoordinates[new Vector2Int(coordinates.x, coordinates.y - 1)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x + 1, coordinates.y - 1)))
                neighbours[2] = _locationsByCoordinates[new Vector2Int(coordinates.x + 1, coordinates.y - 1)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x - 1, coordinates.y)))
                neighbours[3] = _locationsByCoordinates[new Vector2Int(coordinates.x - 1, coordinates.y)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x + 1, coordinates.y)))
                neighbours[4] = _locationsByCoordinates[new Vector2Int(coordinates.x + 1, coordinates.y)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x - 1, coordinates.y + 1)))
                neighbours[5] = _locationsByCoordinates[new Vector2Int(coordinates.x - 1, coordinates.y + 1)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x, coordinates.y + 1)))
                neighbours[6] = _locationsByCoordinates[new Vector2Int(coordinates.x, coordinates.y + 1)].Id;
            if (_locationsByCoordinates.ContainsKey(new Vector2Int(coordinates.x + 1, coordinates.y + 1)))
                neighbours[7] = _locationsByCoordinates[new Vector2Int(coordinates.x + 1, coordinates.y + 1)].Id;

            return neighbours;
        }

        /// <summary>
        /// Adds a location under both its id and its coordinates, indexes its cells and subscribes
        /// to its dirty and loaded streams. Outside editor mode, nothing happens when either the id
        /// or the coordinates are already taken. In editor mode, a new id takes over occupied
        /// coordinates: the previous occupant is unregistered first, and if it was loaded or
        /// loading, the new location starts loading at once.
        /// </summary>
        public void RegisterLocation(int id, Vector2Int coordinates)
        {
            bool noLoaded = false;

            // In editor mode, replacement happens only for a new id at coordinates held by a
            // different id; a known id leaves the graph unchanged.
            if (_isEditor.Value)
                if (_locationsByCoordinates.ContainsKey(coordinates) && (_locationsByCoordinates[coordinates].Id != id) && !_locationsById.ContainsKey(id))
                {
                    var locationToUnregister = _locationsByCoordinates[coordinates];
                    noLoaded = locationToUnregister.IsLoaded || locationToUnregister.IsLoading;

                    unregisterLocation(coordinates);
                }

            // Parsed as (editor and id is new) or (not editor and both coordinates and id are
            // free). After the replacement above, a new id in editor mode always finds its
            // coordinates free.
            if (_isEditor.Value && !_locationsById.ContainsKey(id) || (!_isEditor.Value && !_locationsByCoordinates.ContainsKey(coordinates) && !_locationsById.ContainsKey(id)))
            {
                var loc = new NewLocationInfo(id, coordinates).Inject();
                _locationsById.Add(id, loc);
                _locationsByCoordinates.Add(coordinates, loc);

                // Dictionary.Add throws ArgumentException if a cell's global coordinate is already
                // indexed by another location, so registered locations must not overlap in global
                // cell space.
                foreach (var (index, destroyedCell) in loc.CellsByIndecies)
                {
                    _cellsByGlobalCoordinate.Add(destroyedCell.GlobalCoordinates, destroyedCell);
                    _globalCoordinatesByCells.Add(destroyedCell, destroyedCell.GlobalCoordinates);
                }

                // Keeps _dirtyLocations equal to the set of locations whose stream last reported
                // dirty. The Contains checks avoid duplicate adds and removals of absent ids.
                _dirtyLocCtsByLocIds.Add(loc.Id, loc.IsDirtyObservable.Subscribe((locIsDirty) =>
                {
                    if (locIsDirty)
                    {
                        if (!_dirtyLocations.Contains(id)) _dirtyLocations.Add(id);
                    }
                    else
                    {
                        if (_dirtyLocations.Contains(id)) _dirtyLocations.Remove(id);
                    }
                }));

                // Same bookkeeping for _locationsLoaded, driven by the loaded stream.
                _isLoadedObservableCtsByLocIds.Add(loc.Id, loc.IsLoadedObservable.Subscribe(isLoaded =>
                {
                    if (isLoaded)
                    {
                        if (!_locationsLoaded.Contains(loc.Id)) _locationsLoaded.Add(loc.Id);
                    }
                    else
                    {
                        if (_locationsLoaded.Contains(loc.Id)) _locationsLoaded.Remove(loc.Id);
                    }
                }));

                // Loads the replacement only when the location it displaced had been loaded or
                // loading.
                if (noLoaded)
                    loc.Load();
            }
        }

        /// <summary>
        /// Unregisters every location except the one at coordinatesLeft; when no location is
        /// registered there, all are removed. The keys are copied to a list first because
        /// unregisterLocation removes entries from _locationsById while the loop runs.
        /// </summary>
        internal void UnregisterAllLocationsExcept(Vector2Int coordinatesLeft)
        {
            NewLocationInfo leftIfo = null;

            if (_locationsByCoordinates.ContainsKey(coordinatesLeft)) leftIfo = _locationsByCoordinates[coordinatesLeft];

            List<int> ids = _locationsById.Keys.ToList();

            for (int i = 0; i < ids.Count; i++)
            {
                if (leftIfo != null && ids[i] == leftIfo.Id) continue;

                unregisterLocation(ids[i]);
            }
        }

        /// <summary>
        /// The keys are copied for the same reason as in UnregisterAllLocationsExcept.
        /// </summary>
        internal void UnregisterAll()
        {
            List<int> ids = _locationsById.Keys.ToList();

            for (int i = 0; i < ids.Count; i++) unregisterLocation(ids[i]);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an unknown id.
        /// </summary>
        void unregisterLocation(int locationId)
        {
            NewLocationInfo deletedLocationInfo = _locationsById[locationId];

            unregisterLocation(deletedLocationInfo);
        }

        /// <summary>
        /// Throws KeyNotFoundException when no location is at these coordinates.
        /// </summary>
        void unregisterLocation(Vector2Int coordinates)
        {
            NewLocationInfo deletedLocationInfo = _locationsByCoordinates[coordinates];

            unregisterLocation(deletedLocationInfo);
        }

        /// <summary>
        /// Undoes everything RegisterLocation set up. It removes the cells from both cell indexes,
        /// disposes both subscriptions, and drops the id from the loaded and dirty lists and from
        /// both location dictionaries; only then does it call Deinitialize on the location. Because
        /// the subscriptions are disposed first, anything the location emits while deinitializing
        /// no longer reaches _dirtyLocations or _locationsLoaded.
        /// </summary>
        void unregisterLocation(NewLocationInfo deletedLocationInfo)
        {
            int locationId = deletedLocationInfo.Id;
            Vector2Int coordinates = deletedLocationInfo.ClientCoordinates;
            IReadOnlyDictionary<int, Cell> destroyedCells = deletedLocationInfo.CellsByIndecies;

            if (destroyedCells != null)
                foreach (var (index, destroyedCell) in destroyedCells)
                {
                    _cellsByGlobalCoordinate.Remove(destroyedCell.GlobalCoordinates);
                    _globalCoordinatesByCells.Remove(destroyedCell);
                }

            // The indexer throws KeyNotFoundException if no subscription was stored for this id.
            _dirtyLocCtsByLocIds[locationId]?.Dispose();
            _dirtyLocCtsByLocIds.Remove(locationId);

            _isLoadedObservableCtsByLocIds[locationId]?.Dispose();
            _isLoadedObservableCtsByLocIds.Remove(locationId);

            if (_locationsLoaded.Contains(locationId)) _locationsLoaded.Remove(locationId);

            _locationsByCoordinates.Remove(coordinates);
            _locationsById.Remove(locationId);

            if (_dirtyLocations.Contains(locationId)) _dirtyLocations.Remove(locationId);

            deletedLocationInfo.Deinitialize();
        }

        /// <summary>
        /// Starts an upload for each location that is dirty at this moment. Each upload runs
        /// independently, and its answer arrives later.
        /// </summary>
        internal void UploadAllDirty()
        {
            foreach (var (_, loc) in _locationsById)
                if (loc.IsDirty)
                    UploadLocation(loc.Id);
        }

        /// <summary>
        /// For a dirty location, this marks it as uploading, packs its map file and PUTs it with
        /// the cookie; a clean location is left alone. IsUploading is cleared on either outcome.
        /// After an answer that passes NoXmlError, the location is loaded again; any other answer
        /// only clears IsUploading.
        /// </summary>
        public void UploadLocation(int locationId)
        {
            var locationInfo = getLocation(locationId);

            if (locationInfo.IsDirty)
            {
                locationInfo.IsUploading = true;
                byte[] mapFileDecompressed = locationInfo.PackMapFile();
                // Random.Range with int arguments excludes the upper bound, so rnd runs from 1000
                // to 9999, and consecutive uploads of one location usually get different URLs.
                string url = NetworkExtensions.FormatAdminUrl($"/mods/scripts/locsave.php?t={locationId}&rnd={Random.Range(1000,10000)}");

                _server.PutRequestStringObservable(url, mapFileDecompressed, _cookieString.Value).Take(1).Subscribe(answer =>
                {
                    locationInfo.IsUploading = false;

                    if (answer.NoXmlError())
                    {
                        locationInfo.Load();
                    }
                }, e =>
                {
                    locationInfo.IsUploading = false;
                    _httpExceptions.Publish(e);
                });
            }
        }

        /// <summary>
        /// Yields values straight from _locationsById, so registering or unregistering a location
        /// during enumeration throws InvalidOperationException on the next step.
        /// </summary>
        public IEnumerator<NewLocationInfo> GetEnumerator()
        {
            foreach (var (id, loc) in _locationsById)
            {
                yield return loc;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        #region FindPath
        /// <summary>
        /// Heuristic distance. The two half-row terms cancel, so the result is the straight-line
        /// distance between the raw grid coordinates plus a random jitter smaller than 0.001, which
        /// breaks ties between equal scores. For example, from (0,0) to (3,4) it returns about 5.
        /// Callers pass the destination as the "from" point, which gives the same distance since it
        /// is symmetric.
        /// </summary>
        float getHCost(int fromX, int fromY, int toX, int toY)
        {
            float deltaX = toX - fromX;
            float flatDeltaX = deltaX - (toY & 1) * 0.5f;
            return Mathf.Sqrt(Mathf.Pow(flatDeltaX + (toY & 1) * 0.5f, 2f) + Mathf.Pow((toY - fromY), 2)) + Random.Range(-1f, 1f) * 0.001f;
        }

        /// <summary>
        /// Every step costs 1, so G counts the steps from the origin along the recorded parent
        /// chain. The parent must already be in checkedPoints.
        /// </summary>
        float getGCost(Dictionary<Vector2Int, (float, float, Vector2Int)> checkedPoints, Vector2Int fromPoint) => checkedPoints[fromPoint].Item1 + 1f;

        /// <summary>
        /// One grid cell of a location, addressed both by local coordinates within its location and
        /// by global coordinates in the shared grid that the path search walks.
        /// </summary>
        [Serializable]
        public class Cell
        {
            public int Index;
            public int LocationId;
            public Vector2Int GlobalCoordinates;
            public Vector2Int LocalCoordinates;
            public CellSurfaceType SurfaceType;
            public CellRaceType Race;
            public MapTransitionsStruct TransitionInfo;
            public bool Battle;

            /// <summary>
            /// Backed by a ReactiveProperty, so a new subscriber first receives the current dirty
            /// value.
            /// </summary>
            public IObservable<bool> IsDirtyObservables => _isDirtyProp;

            public bool IsDirty { get => _isDirtyProp.Value; }

            ReactiveProperty<bool> _isDirtyProp = new ReactiveProperty<bool>();

            /// <summary>
            /// TransitionInfo starts null, and Race and Battle keep their default values until they
            /// are set elsewhere.
            /// </summary>
            public Cell(int index, int locationId, Vector2Int globalCoordinates, Vector2Int localCoordinates, CellSurfaceType type)
            {
                Index = index;
                LocationId = locationId;
                GlobalCoordinates = globalCoordinates;
                LocalCoordinates = localCoordinates;
                SurfaceType = type;
                TransitionInfo = null;
            }

            /// <summary>
            /// Packs the id and global coordinates into one long, then folds it to an int. For
            /// example, location 5 at (2,3) gives 5 + 3,000,000,000,000 + 2,000,000 =
            /// 3,000,002,000,005. The fields are mutable, so changing LocationId or
            /// GlobalCoordinates after the cell has been used as a key changes its hash and hides
            /// the entry.
            /// </summary>
            public override int GetHashCode() => (LocationId + (GlobalCoordinates.y * 1000000000000L) + (GlobalCoordinates.x * 1000000L)).GetHashCode();

            public override string ToString() => $"(locId: {LocationId}; local: {LocalCoordinates}; world:{GlobalCoordinates})";

            public void SetDirty(bool value)
            {
                _isDirtyProp.Value = value;
            }
        }

        /// <summary>
        /// Runs the same search as the synchronous FindPath, with the same neighbours, rectangle
        /// and costs, but spreads it over frames. Unlike FindPath, it lets a rival actor stand on
        /// the destination. The last value it yields is the path stack, or null when no path was
        /// found. When the destination lies outside the search rectangle, it ends without yielding
        /// anything.
        /// </summary>
        public IEnumerator FindPathCoroutine(
            Cell originCell,
            Cell destinationCell,
            CellSurfaceType traversableMask,
            ActorRace heroRace,
            Dictionary<Vector2Int, List<IActorView>> actorsByGlobalCoordinates,
            bool considerRace)
        {
            Stack<Cell> trajectory = null;
            float distance = Vector2Int.Distance(originCell.GlobalCoordinates, destinationCell.GlobalCoordinates);
            // Frame budget: the search yields once every steps iterations. For a distance of 10,
            // steps is ceil(10^1.1) = 13. Origin equal to destination gives 0 here, but that case
            // breaks out of the loop before the modulo is reached.
            int steps = Mathf.CeilToInt(Mathf.Pow(Mathf.CeilToInt(distance), 1.1f));
            Dictionary<Vector2Int, (float, float, Vector2Int)> checkedPoints = new Dictionary<Vector2Int, (float, float, Vector2Int)>(); // Храним точку, её G, её H и из какой точки мы в неё пришли
            Dictionary<Vector2Int, (float, float, Vector2Int)> possiblePoints = new Dictionary<Vector2Int, (float, float, Vector2Int)>(); // Храним точку, её G, её H и из какой точки мы в неё пришли
            checkedPoints.Add(originCell.GlobalCoordinates, (0, getHCost(originCell.GlobalCoordinates.x, originCell.GlobalCoordinates.y, destinationCell.GlobalCoordinates.x, destinationCell.GlobalCoordinates.y), originCell.GlobalCoordinates));

            Vector2Int currentPoint = originCell.GlobalCoordinates;
            Vector2Int origin = originCell.GlobalCoordinates;
            Vector2Int destination = destinationCell.GlobalCoordinates;
            // The search area is 29 cells wide and 26 high, starting at origin.x - 14 and origin.y
            // - 12. It is then shifted a third of the way toward the destination, with integer
            // division truncating toward zero; RectInt.Contains excludes the max edges. For origin
            // (0,0) and destination (9,6), x spans -11 to 17 and y spans -10 to 15. A destination
            // at (30,0) shifts x to -4..24 and lies outside, so no search runs.
            int visionDistanceX = 29;
            int visionDistanceY = 26;
            int minX = origin.x - 14;
            int minY = origin.y - 12;
            RectInt alloweddRect = new RectInt(minX, minY, visionDistanceX, visionDistanceY);
            int deltaX = destination.x - origin.x;
            int deltaY = destination.y - origin.y;
            alloweddRect.x += deltaX / 3;
            alloweddRect.y += deltaY / 3;
            if (!alloweddRect.Contains(destination)) yield break;

            // The loop ends either on reaching the destination or when no candidates remain; i
            // only paces the frame yields.
            for (int i = 0; ; i++)
            {
                if (currentPoint == destination)
                {
                    // Составляем маршрут

                    trajectory = new Stack<Cell>();
                    // Walks the parent links (the third tuple item) back from the destination.
                    // Pushing in that order leaves the first step after the origin on top and the
                    // destination at the bottom. The origin itself is not included, and origin
                    // equal to destination gives an empty stack.
                    Vector2Int trajectoryCurrentPoint = destination;

                    while (trajectoryCurrentPoint != origin)
                    {
                        Cell cell = GetCellByCellGlobalCoordinates(trajectoryCurrentPoint);
                        trajectory.Push(cell);
                        var point = checkedPoints[trajectoryCurrentPoint];
                        trajectoryCurrentPoint = point.Item3;
                    }

                    break;
                }

                // Проверяем соседей

                checkNeighbour(new Vector2Int(currentPoint.x - 1, currentPoint.y));
                // Six neighbours in staggered rows: left and right in the same row, plus two cells
                // in each adjacent row, shifted by the current row's parity. From (5,0) the
                // adjacent-row neighbours have x 5 and 6; from (5,1) they have x 4 and 5.
                checkNeighbour(new Vector2Int(currentPoint.x + 1, currentPoint.y));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1), currentPoint.y + 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1) + 1, currentPoint.y + 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1), currentPoint.y - 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1) + 1, currentPoint.y - 1));

                {
                    #region Функция проверки выбора след точки

                    // An empty candidate set means the reachable area inside the rectangle is
                    // exhausted, and trajectory stays null.
                    if (possiblePoints.Count == 0)
                    {
                        break; // Если мы отсюда не можем никуда пойти – выходим             
                    }

                    // Чекаем то, что ближе всех к стартовой и конечной точкам сразу
                    var lastKvp = possiblePoints.OrderBy(kvp => kvp.Value.Item1 + kvp.Value.Item2).First();

                    // The lowest G+H candidate is fixed for good: it moves into checkedPoints with
                    // its parent and becomes the next point to expand. The whole candidate set is
                    // sorted on every step, so each step costs n log n in the number of
                    // candidates.
                    possiblePoints.Remove(lastKvp.Key);
                    checkedPoints.Add(lastKvp.Key, (lastKvp.Value.Item1, lastKvp.Value.Item2, lastKvp.Value.Item3));

                    currentPoint = lastKvp.Key;

                    #endregion
                }

                // Yields every steps iterations, including the first, since 0 % steps is 0.
                if (i % steps != 0)
                    continue;

                yield return WaitTill.NextFrame;
            }

            // Delivered as the final yielded value, which a caller reads after the coroutine
            // finishes.
            yield return trajectory;

            #region Функция проверки соседа

            // Local function that shares currentPoint, checkedPoints, possiblePoints and the
            // rectangle with the loop. A coordinate becomes a candidate only if it is inside the
            // rectangle, not yet fixed, a known cell, passable for the mask, free of rival actors
            // and, when considerRace is set, traversable by the hero's race.
            void checkNeighbour(Vector2Int coordinate)
            {
                // Если не в прямоугольнике
                if (!alloweddRect.Contains(coordinate))
                    return;

                // Если точка уже проверялась
                if (checkedPoints.ContainsKey(coordinate))
                    return;

                // Если мы не знаем что это за точка
                if (!ContainsCellGlobalCoordinates(coordinate))
                    return;

                // The mask test below passes only when every surface flag of the cell is in
                // traversableMask. With mask A|B, a cell of A passes and a cell of A|C does not.
                Cell cell = GetCellByCellGlobalCoordinates(coordinate);

                // Если точка непроходима
                if ((cell.SurfaceType & traversableMask) != cell.SurfaceType)
                    return;

                // Если герой не может сходить в эту точку из-за других игроков
                // 1) Этого не делать, если это место назначения
                // 2) Этого не делать, если это нейтральная зона, т.е. SurfaceType.NeutralZone это для МИРА
                if (cell.SurfaceType != CellSurfaceType.NeutralZone)
                    if (coordinate != destination)
                        if (actorsByGlobalCoordinates.ContainsKey(coordinate))
                            foreach (IActorView actor in actorsByGlobalCoordinates[coordinate])
                                if (actor.Race.IsRivalTo(heroRace))
                                    return;

                // The race rule applies only when considerRace is true. The rival-actor rule above
                // applies regardless, except on neutral-zone cells and on the destination.
                if (considerRace)
                    if (!cell.Race.IsRaceWiseTraversableBy(heroRace))
                        return;

                // The tentative G is one more than the current point's; H measures from this
                // coordinate to the destination.
                float gCost = getGCost(checkedPoints, currentPoint);
                float hCost = getHCost(destination.x, destination.y, coordinate.x, coordinate.y);
                float fCost = gCost + hCost;

                // A queued candidate is re-parented only when the new total is strictly lower, so
                // the first parent found wins ties.
                if (!possiblePoints.ContainsKey(coordinate)) possiblePoints.Add(coordinate, (gCost, hCost, currentPoint));
                else if (fCost < possiblePoints[coordinate].Item1 + possiblePoints[coordinate].Item2) possiblePoints[coordinate] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(coordinate))
                    if (checkedPoints[coordinate].Item1 + checkedPoints[coordinate].Item2 > fCost)
                        checkedPoints[coordinate] = (gCost, hCost, currentPoint);
            }

            #endregion
        }

        /// <summary>
        /// Synchronous variant: it runs to completion in one call and returns the path stack, or
        /// null when the destination is outside the rectangle or unreachable. Here a rival actor on
        /// the destination cell also blocks it, so that case yields null unless the destination is
        /// a neutral zone.
        /// </summary>
        public Stack<Cell> FindPath(
            Cell originCell,
            Cell destinationCell,
            CellSurfaceType traversableMask,
            ActorRace heroRace,
            Dictionary<Vector2Int, List<IActorView>> actorsByGlobalCoordinates,
            bool considerRace)
        {
            Stack<Cell> trajectory = null;
            Dictionary<Vector2Int, (float, float, Vector2Int)> checkedPoints = new Dictionary<Vector2Int, (float, float, Vector2Int)>(); // Храним точку, её G, её H и из какой точки мы в неё пришли
            Dictionary<Vector2Int, (float, float, Vector2Int)> possiblePoints = new Dictionary<Vector2Int, (float, float, Vector2Int)>(); // Храним точку, её G, её H и из какой точки мы в неё пришли
            checkedPoints.Add(originCell.GlobalCoordinates, (0, getHCost(originCell.GlobalCoordinates.x, originCell.GlobalCoordinates.y, destinationCell.GlobalCoordinates.x, destinationCell.GlobalCoordinates.y), originCell.GlobalCoordinates));

            Vector2Int currentPoint = originCell.GlobalCoordinates;
            Vector2Int origin = originCell.GlobalCoordinates;
            Vector2Int destination = destinationCell.GlobalCoordinates;
            int visionDistanceX = 29;
            int visionDistanceY = 26;
            int minX = origin.x - 14;
            int minY = origin.y - 12;
            RectInt alloweddRect = new RectInt(minX, minY, visionDistanceX, visionDistanceY);
            int deltaX = destination.x - origin.x;
            int deltaY = destination.y - origin.y;
            alloweddRect.x += deltaX / 3;
            alloweddRect.y += deltaY / 3;
            // Null here means the destination was outside the search rectangle.
            if (!alloweddRect.Contains(destination)) return trajectory;

            for (int i = 0; ; i++)
            {
                if (currentPoint == destination)
                {
                    // Составляем маршрут

                    trajectory = new Stack<Cell>();
                    // Same parent-link walk as in the coroutine: the first step is on top, and the
                    // origin is left out.
                    Vector2Int trajectoryCurrentPoint = destination;

                    while (trajectoryCurrentPoint != origin)
                    {
                        Cell cell = GetCellByCellGlobalCoordinates(trajectoryCurrentPoint);
                        trajectory.Push(cell);
                        var point = checkedPoints[trajectoryCurrentPoint];
                        trajectoryCurrentPoint = point.Item3;
                    }

                    break;
                }

                // Проверяем соседей

                checkNeighbour(new Vector2Int(currentPoint.x - 1, currentPoint.y));
                // Same six staggered-row neighbours as in the coroutine.
                checkNeighbour(new Vector2Int(currentPoint.x + 1, currentPoint.y));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1), currentPoint.y + 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1) + 1, currentPoint.y + 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1), currentPoint.y - 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1) + 1, currentPoint.y - 1));

                {
                    #region Функция проверки выбора след точки

                    if (possiblePoints.Count == 0)
                    {
                        break; // Если мы отсюда не можем никуда пойти – выходим             
                    }

                    // Чекаем то, что ближе всех к стартовой и конечной точкам сразу
                    var lastKvp = possiblePoints.OrderBy(kvp => kvp.Value.Item1 + kvp.Value.Item2).First();

                    possiblePoints.Remove(lastKvp.Key);
                    checkedPoints.Add(lastKvp.Key, (lastKvp.Value.Item1, lastKvp.Value.Item2, lastKvp.Value.Item3));

                    currentPoint = lastKvp.Key;

                    #endregion
                }
            }

            return trajectory;

            #region Функция проверки соседа

            // Same checks as the coroutine's version, except that rival actors are tested on the
            // destination too.
            void checkNeighbour(Vector2Int coordinate)
            {
                // Если не в прямоугольнике
                if (!alloweddRect.Contains(coordinate))
                    return;

                // Если точка уже проверялась
                if (checkedPoints.ContainsKey(coordinate))
                    return;

                // Если мы не знаем что это за точка
                if (!ContainsCellGlobalCoordinates(coordinate))
                    return;

                Cell cell = GetCellByCellGlobalCoordinates(coordinate);

                // Если точка непроходима
                if ((cell.SurfaceType & traversableMask) != cell.SurfaceType)
                    return;

                // Если герой не может сходить в эту точку из-за других игроков
                // Этого не делать, если это нейтральная зона, т.е. SurfaceType.NeutralZone это для МИРА
                if (cell.SurfaceType != CellSurfaceType.NeutralZone)
                    if (actorsByGlobalCoordinates.ContainsKey(coordinate))
                        foreach (IActorView actor in actorsByGlobalCoordinates[coordinate])
                            if (actor.Race.IsRivalTo(heroRace))
                                return;

                if (considerRace)
                    if (!cell.Race.IsRaceWiseTraversableBy(heroRace))
                        return;

                // G is the current point's G plus one; H runs from this coordinate to the
                // destination.
                float gCost = getGCost(checkedPoints, currentPoint);
                float hCost = getHCost(destination.x, destination.y, coordinate.x, coordinate.y);
                float fCost = gCost + hCost;

                if (!possiblePoints.ContainsKey(coordinate)) possiblePoints.Add(coordinate, (gCost, hCost, currentPoint));
                else if (fCost < possiblePoints[coordinate].Item1 + possiblePoints[coordinate].Item2) possiblePoints[coordinate] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(coordinate))
                    if (checkedPoints[coordinate].Item1 + checkedPoints[coordinate].Item2 > fCost)
                        checkedPoints[coordinate] = (gCost, hCost, currentPoint);
            }

            #endregion
        }

        // Uses A*
        public Stack<NewLocationGraph.Cell> FindPath(
            NewLocationGraph.Cell originCell,
            NewLocationGraph.Cell destinationCell,
            CellSurfaceType traversableMask,
            IEnumerable<ActorViewWrapper> actors
            )
        {
            // Variant driven by a list of actor wrappers instead of races and a position map. The
            // hero is the first actor with IsHero, and every actor of another race blocks its
            // cell, except one standing on the destination. It has no neutral-zone exception and
            // no race traversability check. It throws InvalidOperationException when no actor is a
            // hero.
            Dictionary<Vector2Int, (float, float, Vector2Int)> checkedPoints = new Dictionary<Vector2Int, (float, float, Vector2Int)>(); // Храним точку, её G, её H и из какой точки мы в неё пришли
            Dictionary<Vector2Int, (float, float, Vector2Int)> possiblePoints = new Dictionary<Vector2Int, (float, float, Vector2Int)>(); // Храним точку, её G, её H и из какой точки мы в неё пришли
            checkedPoints.Add(originCell.GlobalCoordinates, (0, getHCost(originCell.GlobalCoordinates.x, originCell.GlobalCoordinates.y, destinationCell.GlobalCoordinates.x, destinationCell.GlobalCoordinates.y), originCell.GlobalCoordinates));

            ActorRace heroRace = actors.Where((a) => a.IsHero).First().Race;
            // Lazy query: each Contains in checkNeighbour re-enumerates the actors and calls
            // GetGlobalGridPosition again. Positions are therefore read at check time, and each
            // test costs one pass over the actors.
            IEnumerable<Vector2Int> actorsGlobalCoordinatesToAvoid = actors.Where((a) => a.Race != heroRace && a.GetGlobalGridPosition() != destinationCell.GlobalCoordinates).Select((a) => a.GetGlobalGridPosition());

            Vector2Int currentPoint = originCell.GlobalCoordinates;
            Vector2Int origin = originCell.GlobalCoordinates;
            Vector2Int destination = destinationCell.GlobalCoordinates;
            IEnumerable<Vector2Int> obstacles = actorsGlobalCoordinatesToAvoid;
            int visionDistanceX = 29;
            int visionDistanceY = 26;
            int minX = origin.x - 14;
            int minY = origin.y - 12;
            RectInt alloweddRect = new RectInt(minX, minY, visionDistanceX, visionDistanceY);
            int deltaX = destination.x - origin.x;
            int deltaY = destination.y - origin.y;
            alloweddRect.x += deltaX / 3;
            alloweddRect.y += deltaY / 3;

            Stack<Cell> trajectory = null;

            // Same rectangle rule as the other searches: a destination outside it returns null at
            // once.
            if (!alloweddRect.Contains(destination)) return trajectory;

            for (int i = 0; ; i++)
            {
                if (currentPoint == destination)
                {
                    // Составляем маршрут

                    trajectory = new Stack<Cell>();
                    // Parent-link walk as above; the returned stack pops from the first step to
                    // the destination.
                    Vector2Int trajectoryCurrentPoint = destination;

                    while (trajectoryCurrentPoint != origin)
                    {
                        Cell cell = GetCellByCellGlobalCoordinates(trajectoryCurrentPoint);
                        trajectory.Push(cell);
                        var point = checkedPoints[trajectoryCurrentPoint];
                        trajectoryCurrentPoint = point.Item3;
                    }

                    break;
                }

                // Проверяем соседей

                checkNeighbour(new Vector2Int(currentPoint.x - 1, currentPoint.y));
                checkNeighbour(new Vector2Int(currentPoint.x + 1, currentPoint.y));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1), currentPoint.y + 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1) + 1, currentPoint.y + 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1), currentPoint.y - 1));
                checkNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y & 1) + 1, currentPoint.y - 1));

                {
                    #region Функция проверки выбора след точки

                    // No candidates left, so the method returns null.
                    if (possiblePoints.Count == 0)
                    {
                        break; // Если мы отсюда не можем никуда пойти – выходим             
                    }

                    // Чекаем то, что ближе всех к стартовой и конечной точкам сразу
                    var lastKvp = possiblePoints.OrderBy(kvp => kvp.Value.Item1 + kvp.Value.Item2).First();

                    possiblePoints.Remove(lastKvp.Key);
                    checkedPoints.Add(lastKvp.Key, (lastKvp.Value.Item1, lastKvp.Value.Item2, lastKvp.Value.Item3));

                    currentPoint = lastKvp.Key;

                    #endregion
                }
            }

            return trajectory;

            #region Функция проверки соседа

            // Keeps the rectangle, fixed-point, known-cell and mask checks of the other searches,
            // then tests the obstacle coordinates instead of races.
            void checkNeighbour(Vector2Int coordinate)
            {
                // Если не в прямоугольнике
                if (!alloweddRect.Contains(coordinate))
                    return;

                // Если точка уже проверялась
                if (checkedPoints.ContainsKey(coordinate))
                    return;

                // Если мы не знаем что это за точка
                if (!ContainsCellGlobalCoordinates(coordinate))
                    return;

                Cell cell = GetCellByCellGlobalCoordinates(coordinate);

                // Если точка непроходима
                if ((cell.SurfaceType & traversableMask) != cell.SurfaceType)
                    return;

                // Если точка непроходима
                if (obstacles.Contains(coordinate))
                    return;

                float gCost = getGCost(checkedPoints, currentPoint);
                float hCost = getHCost(destination.x, destination.y, coordinate.x, coordinate.y);
                float fCost = gCost + hCost;

                // Same strict-improvement rule as the other searches when a candidate is reached
                // again.
                if (!possiblePoints.ContainsKey(coordinate)) possiblePoints.Add(coordinate, (gCost, hCost, currentPoint));
                else if (fCost < possiblePoints[coordinate].Item1 + possiblePoints[coordinate].Item2) possiblePoints[coordinate] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(coordinate))
                    if (checkedPoints[coordinate].Item1 + checkedPoints[coordinate].Item2 > fCost)
                        checkedPoints[coordinate] = (gCost, hCost, currentPoint);
            }

            #endregion
        }
        #endregion
    }
}
