/*
 * Holds one map location's state: a fixed grid of cells, its objects, transitions and neighbours,
 * and the object-type descriptions that decide which objects are shown. Load chains requests for
 * map info, an index file, the background image and the map file, parses the map on the
 * main-thread queue and pushes the results into reactive properties, which the constructor's
 * subscriptions copy into the cells. requestAllObjects, SetLoadedObjectTypes and
 * SetPeriodicObjectTypes supply type descriptions, and processObjects joins them with the objects
 * and reconciles the result against the already shown list, publishing removals and updates. The
 * public setters mark the location dirty, and PackMapFile serializes the current state into a
 * compressed map file. Unload drops loaded data and load subscriptions; Deinitialize also releases
 * the constructor's subscriptions and reports the id through OnUnregister.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using UnityEngine;
using UnityEngine.Networking;
using VelroLix.XmlModels.Location.Objects;
using UniRx;
using System.Collections;
using VelroLix.Location.Objects;
using VelroLix.Markup;
using VelroLix.FlashRewrittenClassStructure.locations.data;

namespace VelroLix
{	
	///<summary>Location</summary> 
	public class NewLocationInfo : ILocationInfo
	{
		/// <summary>
		/// Emits the id the location had when Deinitialize ran; exposed as OnUnregister.
		/// </summary>
		private Subject<int> _onUnregisterSubj = new Subject<int>();
		public bool NeedToLoadObjects { get; set; }
		public IObservable<int> OnUnregister { get { return _onUnregisterSubj; } }
		public bool IsUploading { get; set; }
		/// <summary>
		/// Set through turnOnPeriodicReloads and turnOffPeriodicReloads: true when any object type
		/// has Reload_period 1 or the location's period object is present, and always false after
		/// editor mode switches on.
		/// </summary>
		public bool NeedPeriodicReloads { get; private set; }
		public bool IsDirty { get { return _isDirty.Value; } }
		public int Id { get; private set; }
		public UnityEngine.Vector2Int ClientCoordinates { get; private set; }
		public Vector2Int? ServerCoordinates { get; private set; }
		public bool IsLoading { get; private set; } 
		public bool IsLoaded { get { return _isLoadedObservable.Value; } } 
		public IObservable<bool> IsLoadedObservable { get { return _isLoadedObservable; } } 
		public IObservable<Unit> OnLoadedObservable { get { return _onLoaded; } }
		public string CurrentName { get ; private set;}

		/// <summary>
		/// Transitions grouped by cell under an "x_y" key from getKey; null until the first map
		/// file is parsed, so ContainsTransition and GetTransitions need a completed load.
		/// </summary>
		private Dictionary<string, List<MapTransitionsStruct>> _transitions;

		/// <summary>
		/// Both dictionaries hold the same cell objects built in the constructor, one keyed by
		/// local grid position, the other by row-major index.
		/// </summary>
		private Dictionary<UnityEngine.Vector2Int, NewLocationGraph.Cell> _cellsByLocalCoordinates;
		private Dictionary<int, NewLocationGraph.Cell> _cellsByIndecies;
		/// <summary>
		/// Per-cell subscriptions that forward a cell's dirty state to onDirty; disposed only in
		/// Deinitialize.
		/// </summary>
		private Dictionary<int, IDisposable> _cellsDirtyCtsByIndecies;

		/// <summary>
		/// Runs map-file parsing in Load through ScheduleTask, whose result arrives as an
		/// observable.
		/// </summary>
		[RequireUnityObject]
		private MainThreadTasksQueuer _mainThreadTasksQueuer;

		/// <summary>
		/// Path segment placed before the location's digits name in every .lif, .jpg and .map URL
		/// built in Load.
		/// </summary>
		[RequireUnityObject("LocationDataPath")]
		private StringValue _locationDataPath;

		[RequireUnityObject]
		private IHttpServer _server;

		[RequireUnityObject]
		private ICaCommandsDataProvider _caCommandsProvider;

		[RequireUnityObject("IsEditorMode")]
		private BoolReactiveStatefulValue _isEditor;

		/// <summary>
		/// Source URL that requestAllObjects rewrites into the game-mode object-type request.
		/// </summary>
		[RequireUnityObject("objecttypesXmlUrl")]
		private StringValue _objecttypesXmlUrl;
		
		[RequireUnityObject("EditorCookieString")]
		private StringValue _editorCookieString;

		/// <summary>
		/// Active location id; Load watches it to refetch cell infos and to request objects when
		/// this location becomes active.
		/// </summary>
		[RequireUnityObject("ActiveLocationIdValue")]
		private IntReactiveStatefulValue _activeLocationIdValue;

		[RequireUnityObject]
		private LocationObjectsRefreshQueryReactiveStatelessValue _refreshQueries;

		[RequireUnityObject]
		private IReactiveValueSubscriberInterface<JsActionMarkupEvent> _bonuses;

		[RequireUnityObject("ObjectsUpdates")]
		private ObjectsServiceUpdateReactiveStatelessValue _objectsServiceUpdates;

		[RequireUnityObject("ObjectsRemoved")]
		private TypeObjectPairReactiveStatelessValue _objectsRemoved;

		/// <summary>
		/// Published with this id once the index file arrives in Load; the unregister value below
		/// gets the same id in Unload.
		/// </summary>
		[RequireUnityObject("RegisterLocationForMapUpdates")]
		private IntReactiveStatelessValue _registerLocationForMapUpdates;

		[RequireUnityObject("UnregisterLocationForMapUpdates")]
		private IntReactiveStatelessValue _unregisterLocationForMapUpdates;

		[RequireUnityObject("NeighbourLocations")]
		private IntReactiveCollectionValue _neighbourLocations;

		/// <summary>
		/// Every HTTP failure in the load and object-request chains is published here.
		/// </summary>
		[RequireUnityObject("HttpException")]
		private ExceptionReactiveStatelessValue _httpExceptions;

		/// <summary>
		/// Unload runs first so object and transition handlers are detached and load subscriptions
		/// disposed before the constructor's own subscriptions are released.
		/// </summary>
		public void Deinitialize() {
			Unload ();

			_locationNameCt?.Dispose ();
			_locationNameCt = null;

			_surfaceCt?.Dispose ();
			_surfaceCt = null;

			_behaviourCt?.Dispose ();
			_behaviourCt = null;

			_transitionsCt?.Dispose ();
			_transitionsCt = null;

			_objectsAddedCt?.Dispose ();
			_objectsAddedCt = null;

			_objectsRemovedCt?.Dispose ();
			_objectsRemovedCt = null;

			_animationsCt?.Dispose ();
			_animationsCt = null;

			ClientCoordinates = default(UnityEngine.Vector2Int);
			// The id is kept before being zeroed so the OnUnregister notification at the end
			// carries the real id.
			var locationId = Id;
			Id = 0;

			_cellsByLocalCoordinates = null;
			_cellsByIndecies = null;
			_isDirty.Value = false;

			if (_cellsDirtyCtsByIndecies != null) {
				foreach (var (index, cellDirtyCt) in _cellsDirtyCtsByIndecies) {
					cellDirtyCt?.Dispose ();
				}
				_cellsDirtyCtsByIndecies.Clear ();
				_cellsDirtyCtsByIndecies = null;
			}

			// Detaches any objects still in the lookup; objects removed during Unload were already
			// detached by the remove handler, which was still alive then.
			if (_objects != null) {
				foreach (var pair in _objects) {
					pair.Value.OnDirty-=onDirty;
					pair.Value.DebugInfo = pair.Value.DebugInfo == null ? "Unsubscribed" : $"{ pair.Value.DebugInfo } and then Unsubscribed";
				}
				_objects.Clear ();
				_objects = null;
			}

			_onUnregisterSubj.OnNext (locationId);
		}

		/// <summary>
		/// Applies a full object-type description supplied from outside the way a game-mode
		/// requestAllObjects reply does: sets name and server coordinates, decides periodic
		/// reloads, stores the description as Fullness.All with ReloadOnly false and reconciles
		/// shown objects through processObjects.
		/// </summary>
		internal void SetLoadedObjectTypes(VelroLix.XmlModels.Location.Objects.Location location)
		{
			int locationId = location.LocID.ToInt32 ();
			_locationNameProp.Value = location.Title;

			ServerCoordinates = new Vector2Int (location.LocX.ToInt32 (), location.LocY.ToInt32 ());

			LocationIdXmlNodePair loadedObjectTypes = new LocationIdXmlNodePair (locationId, location, Fullness.All, -1);

			// Periodic reloads are needed when any type has Reload_period 1 or the period object
			// is present; for example types with periods 0, 1, 0 and Present 0 still turn them on.
			bool needPeriodicReloads = false;
			foreach (var type in location.Locobjects.Type) {
				if (type.Reload_period.ToInt32 () == 1) {
					needPeriodicReloads = true;
				}
			}

			bool isPresent = Convert.ToInt32(location.LocPeriodObject.Present) == 1;
			if (isPresent) {
				needPeriodicReloads = true;
			}

			_isPresent = isPresent;
			if (needPeriodicReloads) {
				turnOnPeriodicReloads();
			} else {
				turnOffPeriodicReloads();
			}

			// Assigned before processObjects, which reads _objectTypes.Value and returns early
			// while it is null.
			_objectTypes.Value = new LocationIdXmlNodePairBoolPair(loadedObjectTypes, false);

			processObjects (_objects, _objectsRemoved, _objectsServiceUpdates, _showedObjects);
		}

		/// <summary>
		/// Applies a periodic reload reply: stored as Fullness.Reloaded and reconciled through
		/// processObjectsPeriodic instead of processObjects.
		/// </summary>
		internal void SetPeriodicObjectTypes(VelroLix.XmlModels.Location.Objects.Location location)
		{
			int locationId = location.LocID.ToInt32 ();
			_locationNameProp.Value = location.Title;

			ServerCoordinates = new Vector2Int (location.LocX.ToInt32 (), location.LocY.ToInt32 ());

			LocationIdXmlNodePair periodicObjectTypes = new LocationIdXmlNodePair (locationId, location, Fullness.Reloaded, -1);

			bool needPeriodicReloads = false;
			foreach (var type in location.Locobjects.Type) {
				if (type.Reload_period.ToInt32 () == 1) {
					needPeriodicReloads = true;
				}
			}

			bool isPresent = Convert.ToInt32(location.LocPeriodObject.Present) == 1;
			if (isPresent) {
				needPeriodicReloads = true;
			}

			_isPresent = isPresent;
			if (needPeriodicReloads) {
				turnOnPeriodicReloads();
			} else {
				turnOffPeriodicReloads();
			}

			// ReloadOnly is true only when the reply is for this location and its period object is
			// present; filterPeriodic then keeps shown objects whose type has Reload_period 0
			// untouched.
			_objectTypes.Value = new LocationIdXmlNodePairBoolPair(
				periodicObjectTypes,
				Id == location.LocID.ToInt32 () && isPresent);

			processObjectsPeriodic (_objects, _objectsRemoved, _objectsServiceUpdates, _showedObjects);
		}

		/// <summary>
		/// Backs IsLoaded; set true at the end of a load and false in Unload.
		/// </summary>
		private ReactiveProperty<bool> _isLoadedObservable = new ReactiveProperty<bool>();
		private Subject<Unit> _onLoaded = new Subject<Unit>();

		/// <summary>
		/// Location-level dirty flag, raised by onDirty on any edit and cleared after a load
		/// completes or in Deinitialize.
		/// </summary>
		private ReactiveProperty<bool> _isDirty = new ReactiveProperty<bool>();
		private ReactiveProperty<int> _buildTimeProp = new ReactiveProperty<int>();

		private ReactiveProperty<string> _locationDigitsName = new ReactiveProperty<string>();
		private ReactiveProperty<string> _locationNameProp = new ReactiveProperty<string>();

		/// <summary>
		/// Raw background image bytes; null until the .jpg arrives, after a failed request, or
		/// after Unload.
		/// </summary>
		private ReactiveProperty<byte[]> _backgroundBin = new ReactiveProperty<byte[]>();

		private ReactiveProperty<int> _backgroundTimeProp = new ReactiveProperty<int>();
		private ReactiveProperty<int> _backgroundSizeProp = new ReactiveProperty<int>();

		private ReactiveProperty<int> _dataTimeProp = new ReactiveProperty<int>();
		private ReactiveProperty<int> _dataSizeProp = new ReactiveProperty<int>();

		private ReactiveProperty<DateTime> _buildDateProp = new ReactiveProperty<DateTime>();

		/// <summary>
		/// Lists from the parsed map file; the constructor's subscriptions copy them into the cells
		/// by index and ignore null values.
		/// </summary>
		private ReactiveProperty<List<CellSurfaceType>> _surfaceProp = new ReactiveProperty<List<CellSurfaceType>>();

		private ReactiveProperty<List<CellRaceType>> _behaviourProp = new ReactiveProperty<List<CellRaceType>>();

		private ReactiveProperty<List<MapTransitionsStruct>> _transitionsProp = new ReactiveProperty<List<MapTransitionsStruct>>();

		/// <summary>
		/// Objects and animations of the map; its add and remove events keep _objects in step and
		/// trigger reconciliation.
		/// </summary>
		private ReactiveCollection<MapObjectsStruct> _objectsProp = new ReactiveCollection<MapObjectsStruct>();

		private ReactiveProperty<List<int>> _neighboursProp = new ReactiveProperty<List<int>>();
		/// <summary>
		/// Current object-type description paired with its ReloadOnly flag; null means no
		/// description yet, and processObjects waits for it.
		/// </summary>
		public ReactiveProperty<LocationIdXmlNodePairBoolPair> _objectTypes = new ReactiveProperty<LocationIdXmlNodePairBoolPair>();
		/// <summary>
		/// Type/object pairs currently shown; filter and filterPeriodic add and remove entries and
		/// publish a removal for each pair that leaves it.
		/// </summary>
		private List<TypeObjectPair> _showedObjects = new List<TypeObjectPair>();
		/// <summary>
		/// Raw map file bytes as downloaded; PackMapFile decompresses them for a size comparison.
		/// </summary>
		private ReactiveProperty<byte[]> _binsProp = new ReactiveProperty<byte[]>();
		/// <summary>
		/// Lookup of _objectsProp keyed "id_typeId"; two objects with equal id and type id cannot
		/// coexist, since Dictionary.Add throws on a duplicate key.
		/// </summary>
		private Dictionary<string, MapObjectsStruct> _objects = new Dictionary<string, MapObjectsStruct>();

		public IObservable<bool> IsDirtyObservable { get { return _isDirty; } }

		public IObservable<int> BuildTimeObservable { get { return _buildTimeProp; } }
		public IObservable<string> LocationDigitsName { get { return _locationDigitsName; } }
		public IObservable<string> LocationNameObservable { get { return _locationNameProp; } }
		public IObservable<byte[]> BackgroundBinObservable { get { return _backgroundBin; } }

		public IObservable<int> BackgroundTimeObservable { get { return _backgroundTimeProp; } }
		public IObservable<int> BackgroundSizeObservable { get { return _backgroundSizeProp; } }

		public IObservable<int> DataTimeObservable { get { return _dataTimeProp; } }
		public IObservable<int> DataSizeObservable { get { return _dataSizeProp; } }

		public IObservable<DateTime> BuildDateObservable { get { return _buildDateProp; } }
		public IObservable<IReadOnlyList<CellSurfaceType>> SurfaceObservable { get { return _surfaceProp; } }

		public IReadOnlyList<CellSurfaceType> Surface { get { return _surfaceProp.Value; } }

		public IObservable<IReadOnlyList<CellRaceType>> BehaviourObservable { get { return _behaviourProp; } }
		
		public IReadOnlyList<CellRaceType> Behaviour { get { return _behaviourProp.Value; } }

		public IObservable<IReadOnlyList<MapTransitionsStruct>> TransitionsObservable { get { return _transitionsProp; } }

		public IReadOnlyList<MapTransitionsStruct> Transitions { get { return _transitionsProp.Value; } }

		public IReadOnlyReactiveCollection<MapObjectsStruct> ObjectsObservable { get { return _objectsProp; } }
		
		/// <summary>
		/// Requires a stored description; with _objectTypes.Value null this throws, so callers
		/// check ContainsObjectTypes first.
		/// </summary>
		public IReadOnlyList<VelroLix.XmlModels.Location.Objects.Action> GetActions()
		{
			return _objectTypes.Value.Pair.Location.Actions.Action;
		}

		public bool ContainsObjectTypes()
		{
			return _objectTypes.Value != null;
		}

		public IObservable<IReadOnlyList<int>> NeighboursObservable { get { return _neighboursProp; } }
		public IReadOnlyList<int> Neighbours { get { return _neighboursProp.Value; } }

		public IReadOnlyDictionary<UnityEngine.Vector2Int, NewLocationGraph.Cell> CellsByLocalCoordinates { get { return _cellsByLocalCoordinates; } }
		public IReadOnlyDictionary<int, NewLocationGraph.Cell> CellsByIndecies { get { return _cellsByIndecies; } }

		public LocationIdXmlNodePairBoolPair ObjectTypes { get { return _objectTypes.Value; } }
		public IObservable<LocationIdXmlNodePairBoolPair> ObjectTypesObservable { get { return _objectTypes; } }
		public IEnumerable<TypeObjectPair> ShowedObjects { get { return _showedObjects; } }

		public byte[] Bin { get { return _binsProp.Value; } }

		public bool ContainsObject(uint id, uint typeId)
		{
			return _objects.ContainsKey(getKey(id, typeId));
		}

		/// <summary>
		/// Throws KeyNotFoundException when the object is absent; pair it with ContainsObject.
		/// </summary>
		internal MapObjectsStruct GetObject(uint id, uint typeId)
		{
			return _objects[getKey(id, typeId)];
		}

		/// <summary>
		/// Uses the same "x_y" key under which Load groups the parsed transitions.
		/// </summary>
		public bool ContainsTransition(int x, int y)
		{
			return _transitions.ContainsKey(getKey(x, y));
		}

		public IEnumerable<MapTransitionsStruct> GetTransitions(int x, int y)
		{
			return _transitions[getKey(x, y)];
		}

		/// <summary>
		/// Hooking the object, adding the lookup entry and reconciling happen in the ObserveAdd
		/// handler set up in the constructor; this method only adds the dirty mark for the edit.
		/// </summary>
		public void AddObject(MapObjectsStruct newObject)
		{
			_objectsProp.Add(newObject);
			this.onDirty();
		}

		/// <summary>
		/// The ObserveRemove handler detaches the object and reconciles; removing an object not in
		/// the collection still marks the location dirty.
		/// </summary>
		public void RemoveObject(MapObjectsStruct removedObject)
		{
			_objectsProp.Remove(removedObject);
			this.onDirty();
		}

		/// <summary>
		/// Returns the smallest positive id not used by any object or animation, scanning the whole
		/// collection for each candidate; with ids 1, 2 and 4 it tries 1 and 2, finds them taken,
		/// and returns 3.
		/// </summary>
		public uint GetNextObjectId()
		{
			uint id = 0;
			bool isTaken;

			do {
				id++;
				isTaken = false;
				for (int i = 0; i < _objectsProp.Count; i++) {
					if (_objectsProp[i].Id == id) {
						isTaken = true;
						break;
					}
				}
			} while (isTaken);
			return id;
		}

		/// <summary>
		/// Builds the fixed 13 by 10 grid of blocked cells and wires the reactive properties to
		/// them, so every later load only has to assign lists; an id of 0 is only logged here, but
		/// Load refuses it.
		/// </summary>
		public NewLocationInfo(int id, UnityEngine.Vector2Int coordinates)
		{
			if (id == 0) {
				UnityEngine.Debug.LogError ("id == 0!!!!!");
			}
			Id = id;
			ClientCoordinates = coordinates;
			_cellsByLocalCoordinates = new Dictionary<UnityEngine.Vector2Int, NewLocationGraph.Cell>();
			_cellsByIndecies = new Dictionary<int, NewLocationGraph.Cell>();
			_cellsDirtyCtsByIndecies = new Dictionary<int, IDisposable>();
			for (int x = 0; x < 13; x++) {
				for (int y = 0; y < 10; y++) {
					var localCoordinates = new UnityEngine.Vector2Int(x, y);
					var globalHexagonalCoordinates = GlobalMapSettings.GetHexagonsGlobalPosition(coordinates, localCoordinates);
					// Row-major index: each row of HexagonsPerLocationX cells follows the previous
					// one, so (x, y) lands y full rows past the start plus x.
					var index = GlobalMapSettings.HexagonsPerLocationX * y + x;
					var cell = new NewLocationGraph.Cell(index, id, globalHexagonalCoordinates, localCoordinates, CellSurfaceType.Blocked);
					_cellsByIndecies.Add(index, cell);
					_cellsByLocalCoordinates.Add(localCoordinates, cell);
					// Only a change to dirty is forwarded; a cell becoming clean leaves the
					// location flag as it is.
					_cellsDirtyCtsByIndecies.Add(index, cell.IsDirtyObservables.Subscribe(isDirty => {
						if (isDirty) {
							onDirty();
						}
					}));
				}
			}

			_locationNameCt = LocationNameObservable.Subscribe (newName => CurrentName = newName);

			// Element i of the list goes to the cell with index i, so every list position must be
			// a cell index or the dictionary lookup throws; the null filter keeps Unload's resets
			// from touching the cells.
			_surfaceCt = SurfaceObservable
				.Where(s => s != null)
				.Subscribe(newSurfaces => {
					for (int i = 0; i < newSurfaces.Count; i++) {
						_cellsByIndecies [i].SurfaceType=newSurfaces[i];
					}
				});

			// Same position-to-index copy as for surfaces, writing each cell's Race.
			_behaviourCt = BehaviourObservable
				.Where(s => s != null)
				.Subscribe(newBehaviours => {
					for (int i = 0; i < newBehaviours.Count; i++) {
						_cellsByIndecies [i].Race=newBehaviours[i];
					}
				});

			_transitionsCt = TransitionsObservable
				.Where(s => s != null)
				.Subscribe(newTransitions => {
					for (int i = 0; i < newTransitions.Count; i++) {
						_cellsByIndecies [i].TransitionInfo=newTransitions[i];
					}
				});

			// Each added object gets the dirty hook and a lookup entry before reconciliation, so
			// processObjects already sees it; a duplicate id/type pair throws at the Add.
			_objectsAddedCt = ObjectsObservable.ObserveAdd ().Subscribe(addedObjectEvent => {
				var obj = addedObjectEvent.Value;
				obj.OnDirty+=onDirty;
				obj.DebugInfo = obj.DebugInfo==null? "Subscribed": $"{ obj.DebugInfo } and then Subscribed";
				_objects.Add (getKey (obj.Id, obj.Type.Id), obj);
				processObjects (_objects, _objectsRemoved, _objectsServiceUpdates, _showedObjects);
			});

			// Mirror of the add handler: detach, drop the lookup entry, then reconcile so the
			// removed object's pair can be withdrawn from the shown list.
			_objectsRemovedCt = ObjectsObservable.ObserveRemove ().Subscribe(removedObjectEvent => {
				var obj = removedObjectEvent.Value;
				obj.OnDirty-=onDirty;
				obj.DebugInfo = obj.DebugInfo==null? "Unsubscribed": $"{ obj.DebugInfo } and then Unsubscribed";
				_objects.Remove (getKey (obj.Id, obj.Type.Id));
				processObjects (_objects, _objectsRemoved, _objectsServiceUpdates, _showedObjects);
			});
		}

		/// <summary>
		/// Objects are removed one at a time so each removal reaches the ObserveRemove handler,
		/// which detaches it and updates _objects.
		/// </summary>
		public void Unload()
		{
			while (_objectsProp.Count > 0) {
				_objectsProp.RemoveAt (0);
			}
			_objectsProp.Clear ();
			_objectsProp = null;

			if (_transitions != null) {
				foreach (var pair in _transitions) {
					for (int i = 0; i < pair.Value.Count; i++) {
						pair.Value [i].OnDirty-=onDirty;
						pair.Value[i].DebugInfo = pair.Value[i].DebugInfo==null? "Unsubscribed": $"{ pair.Value[i].DebugInfo } and then Unsubscribed";
					}
				}
				_transitions.Clear ();
				_transitions = null;
			}

			// Clearing IsLoading makes any map parse result that arrives afterwards skip its apply
			// step, and lets the next Load start a fresh chain.
			_loadAnotherTimeOnLoadComplete = false;
			IsLoading = false;
			_isLoadedObservable.Value = false;

			_mapInfosCt?.Dispose ();
			_mapInfosCt = null;

			_liffFileCt?.Dispose ();
			_liffFileCt = null;

			_bgFileCt?.Dispose ();
			_bgFileCt = null;

			_mapFileCt?.Dispose ();
			_mapFileCt = null;

			_isEditorCt?.Dispose ();
			_isEditorCt = null;

			_neighgourAddedCt?.Dispose ();
			_neighgourAddedCt = null;

			_heroWalksHereCt?.Dispose ();
			_heroWalksHereCt = null;

			_externalRefreshQueriesCt?.Dispose ();
			_externalRefreshQueriesCt = null;
			
			_bonusesCt?.Dispose ();
			_bonusesCt = null;

			_refreshObjectsQueryCt?.Dispose ();
			_refreshObjectsQueryCt = null;

			_requestMapUpdatesForActiveLocation?.Dispose ();
			_requestMapUpdatesForActiveLocation = null;

			_backgroundTimeProp.Value = 0;
			_backgroundSizeProp.Value = 0;

			_dataTimeProp.Value = 0;
			_dataSizeProp.Value = 0;

			// Paired with the register publish made in Load after the index file arrives.
			_unregisterLocationForMapUpdates.Publish (Id);
				
			_backgroundBin.Value = null;

			_buildDateProp.Value = default(DateTime);

			// These null resets are dropped by the constructor's null filters, so the cells keep
			// their last values until the next load assigns new lists.
			_surfaceProp.Value=null;

			_behaviourProp.Value = null;

			_transitionsProp.Value = null;

			_neighboursProp.Value = null;

			_objectTypesLoadingCt?.Dispose ();
			_objectTypesLoadingCt = null;

			_actionsLoadingCt?.Dispose ();
			_actionsLoadingCt = null;
			_periodicRefreshesCt?.Dispose ();
			_periodicRefreshesCt = null;

			_locationNameProp.Value = null;
			ServerCoordinates = default(Vector2Int?);
			_isPresent = false;

			_objectTypes.Value = null;

			_buildTimeProp.Value = 0;

			_locationDigitsName.Value = null;
			_binsProp.Value = null;
		}

		IDisposable _isEditorCt;
		IDisposable _refreshObjectsQueryCt;
		IDisposable _heroWalksHereCt;
		IDisposable _externalRefreshQueriesCt;
		IDisposable _bonusesCt;
		IDisposable _requestMapUpdatesForActiveLocation;

		IDisposable _locationNameCt;
		IDisposable _surfaceCt;
		IDisposable _behaviourCt;
		IDisposable _transitionsCt;
		IDisposable _objectsAddedCt;
		IDisposable _objectsRemovedCt;
		IDisposable _animationsCt;
		IDisposable _neighgourAddedCt;

		IDisposable _mapInfosCt;
		IDisposable _liffFileCt;
		IDisposable _bgFileCt;
		IDisposable _mapFileCt;

		/// <summary>
		/// Set when Load is called during a load; the completion step clears it and calls Load
		/// again.
		/// </summary>
		private bool _loadAnotherTimeOnLoadComplete;

		/// <summary>
		/// Last seen Present flag of the location's period object.
		/// </summary>
		bool _isPresent;

		/// <summary>
		/// Refuses id 0, queues one extra pass when a load is already running, and otherwise starts
		/// the chain: map info, then the .lif index, then the background and map file requests,
		/// both issued from the index handler.
		/// </summary>
		public void Load()
		{
			if (Id == 0) {
				throw new System.ApplicationException ("AAAAAAAA, WTF!!! Id == 0...");
			}

			if (IsLoading) {
				_loadAnotherTimeOnLoadComplete = true;
			} else {
				IsLoading = true;

				// Only the first map info for this id is used; RequestMapInfo below asks for it
				// after this subscription exists, so a later reply is not missed.
				_mapInfosCt = _caCommandsProvider.MapInfos
					.Where(info => info.LocationId == this.Id)
					.Take(1)
					.Subscribe(data => {
						if (_mapInfosCt == null) { // Subscribe will switch here only if data is already cached.
							return;
						}
						_locationDigitsName.Value = data.LocationName;
						_buildTimeProp.Value = data.BuildTime;


						// The random query value makes the index URL differ on each request; with
						// a digits name "0042" and path segment "loc/" the path is
						// "/loc/0042.lif?" followed by a number from 1000 to 99998.
						string liffFileUrl = NetworkExtensions.FormatUrl($"/{ _locationDataPath.Value }{_locationDigitsName.Value}.lif?{ UnityEngine.Random.Range(1000,99999) }");
						_liffFileCt = _server.GetRequestBytesObservable (liffFileUrl)
							.Take(1)
							.Subscribe(lifBin => {
								if (_liffFileCt == null) {
									return;
								}
								// The index is compressed UTF-8 XML with a locinfo root holding
								// info elements; only the element whose id matches this location
								// sets the four time and size values, and without one they stay 0.
								var decBytes = ZipExtensions.Decompress(lifBin);
								string text = Encoding.UTF8.GetString(decBytes);

								XmlDocument doc = new XmlDocument ();
								doc.LoadXml (text);

								XmlNode root = doc.SelectSingleNode ("locinfo");
								XmlNodeList nodes = root.SelectNodes ("info");

								foreach (XmlNode node in nodes) {
									if (Convert.ToInt32(node.Attributes["id"].Value) != this.Id) {
										continue;
									}
									_backgroundTimeProp.Value = Convert.ToInt32(node.Attributes["itime"].Value);
									_backgroundSizeProp.Value = Convert.ToInt32(node.Attributes["isize"].Value);
									_dataTimeProp.Value = Convert.ToInt32(node.Attributes["mtime"].Value);
									_dataSizeProp.Value = Convert.ToInt32(node.Attributes["msize"].Value);
								}
								// The location registers for map updates and requests its cell
								// infos on each index reply.
								_registerLocationForMapUpdates.Publish (Id);
								fetchLocationInfo (Id);
								// Created once; Skip(1) ignores the value current at subscription,
								// after which cell infos are refetched whenever this location or
								// one of its neighbours becomes active.
								if (_requestMapUpdatesForActiveLocation == null) {
									_requestMapUpdatesForActiveLocation = _activeLocationIdValue.ReactiveValue
										.Skip(1)
										.Where(id => id == this.Id || (_neighboursProp.Value != null && _neighboursProp.Value.Contains(id)))
										.Subscribe(id => fetchLocationInfo (Id));
								}

								if (_backgroundTimeProp.Value == 0) {
									UnityEngine.Debug.LogError ($"_backgroundTimeProp.Value = {_backgroundTimeProp.Value}!!! id = {Id}. text = {text}. _liffFileCt = {_liffFileCt != null}. _mapInfosCt = {_mapInfosCt != null}");
								}
								// The background URL uses itime as its query, so the image URL
								// changes only when that value changes.
								string backgroundUrl = NetworkExtensions.FormatUrl($"/{ _locationDataPath.Value }{_locationDigitsName.Value}.jpg?{_backgroundTimeProp.Value}");

								// Null or empty replies are filtered out; an error clears the
								// background instead of publishing an HTTP exception.
								_bgFileCt = _server.GetRequestBytesObservable (backgroundUrl)
									.Where(bin => bin != null && bin.Length > 0)
									.Take(1)
									.Subscribe(bin => {
										_backgroundBin.Value=bin;
									}, e=> _backgroundBin.Value=null);



								if (_dataTimeProp.Value == 0) {
									UnityEngine.Debug.LogError ($"_dataTimeProp.Value = {_dataTimeProp.Value}!!! id = {Id}. text = {text}. _liffFileCt = {_liffFileCt != null}. _mapInfosCt = {_mapInfosCt != null}");
								}
								// The map file URL uses mtime as its query in the same way.
								string mapFileUrl = NetworkExtensions.FormatUrl($"/{ _locationDataPath.Value }{_locationDigitsName.Value}.map?{_dataTimeProp.Value}");

								_mapFileCt = _server.GetRequestBytesObservable (mapFileUrl)
									.Take(1)
									.Subscribe(mapBin => {
										// Parsing runs through the main-thread queue, and the raw
										// bytes are stored in _binsProp there before parsing.
										_mainThreadTasksQueuer.ScheduleTask (() => {
											_binsProp.Value = mapBin;
											return MapFilesUtility.Parse (mapBin, Id);
										})
											.Take(1)
											.Subscribe(parsingResult => {

												// Applies only while still loading; a result that
												// arrives after Unload is dropped.
												if ( IsLoading ) {
													_buildDateProp.Value = parsingResult.BuildDate;
													_surfaceProp.Value=parsingResult.Surface;
													_behaviourProp.Value = parsingResult.Behaviour;
													_transitionsProp.Value = parsingResult.Transitions;
													_neighboursProp.Value = parsingResult.Neighbours;

													// Removing existing objects one by one lets the
													// remove handler detach them before the new objects
													// and then the animations go through the add
													// handler.
													while (_objectsProp.Count > 0) {
														_objectsProp.RemoveAt (0);
													}

													for (int i = 0; i < parsingResult.Objects.Count; i++) {
														_objectsProp.Add (parsingResult.Objects [i]);
													}

													for (int i = 0; i < parsingResult.Animations.Count; i++) {
														_objectsProp.Add (parsingResult.Animations [i]);
													}

													// Old transitions are detached and the dictionary
													// reused, or it is created on the first load; then
													// each parsed transition is grouped under its "x_y"
													// key and hooked to onDirty.
													if (_transitions != null) {
														foreach (var pair in _transitions) {
															for (int i = 0; i < pair.Value.Count; i++) {
																pair.Value [i].OnDirty-=onDirty;
																pair.Value [i].DebugInfo = pair.Value [i].DebugInfo == null ? "Unsubscribed" : $"{ pair.Value [i].DebugInfo } and then Unsubscribed";
															}
														}
														_transitions.Clear ();
													} else {
														_transitions = new Dictionary<string, List<MapTransitionsStruct>> ();
													}

													foreach (var transition in parsingResult.Transitions) {
														if ( !_transitions.ContainsKey(getKey((int)transition.X, (int)transition.Y))){
															_transitions.Add (getKey((int)transition.X, (int)transition.Y), new List<MapTransitionsStruct> ());
														}
														_transitions [getKey((int)transition.X, (int)transition.Y)].Add (transition);
														transition.OnDirty += onDirty;
														transition.DebugInfo = transition.DebugInfo == null ? "Subscribed" : $"{transition.DebugInfo } and then Subscribed";
													}

													// Loaded flags and the OnLoaded event come first,
													// then every cell and the location are marked clean
													// so state written by the load itself does not count
													// as an edit, and only then does a queued Load
													// start.
													IsLoading = false;
													_isLoadedObservable.Value = true;

													_onLoaded.OnNext (Unit.Default);

													foreach (var (index, cell) in _cellsByIndecies) {
														cell.SetDirty (false);
													}

													_isDirty.Value = false;

													// A Load call made during this load starts a fresh
													// pass now; IsLoading is already false, so it takes
													// the request branch.
													if (_loadAnotherTimeOnLoadComplete) {
														_loadAnotherTimeOnLoadComplete = false;
														Load ();
													}
												}
											});
									}, exception => {
										// A failure at any stage is published to the shared HTTP
										// exception value and the chain stops there, leaving
										// IsLoading true until Unload.
										_httpExceptions.Publish (exception);
									});
							}, exception => {
								_httpExceptions.Publish (exception);
							});
					}, exception => {
						_httpExceptions.Publish (exception);
					});
				_caCommandsProvider.RequestMapInfo (this.Id);

				// Created once per load lifetime; Unload disposes it, so the next Load subscribes
				// again and receives the current mode.
				if (_isEditorCt == null) {
					_isEditorCt = _isEditor.ReactiveValue
						.Subscribe (isEditor =>  {
							// Editor mode drops every game-mode subscription and pending object
							// request and turns periodic reloads off.
							if ( isEditor ) {
								_heroWalksHereCt?.Dispose();
								_heroWalksHereCt = null;
								_externalRefreshQueriesCt?.Dispose();
								_externalRefreshQueriesCt = null;
								_bonusesCt?.Dispose();
								_bonusesCt = null;
								_objectTypesLoadingCt?.Dispose();
								_objectTypesLoadingCt = null;
								_actionsLoadingCt?.Dispose();
								_actionsLoadingCt = null;
								_periodicRefreshesCt?.Dispose();
								_periodicRefreshesCt = null;

								turnOffPeriodicReloads();

							} else {
								// The hero subscription below requests objects only while
								// NeedToLoadObjects is false.
								NeedToLoadObjects = true;

								if (_heroWalksHereCt == null) {
									// Fires when the active location id becomes this location's
									// non-zero id.
									_heroWalksHereCt = _activeLocationIdValue.ReactiveValue.Where (id => id != 0 && id == Id)
									.Subscribe (_ => {
										if (!NeedToLoadObjects) {
											requestAllObjects ();
										}
									});
								}

								if (_externalRefreshQueriesCt == null) {
									_externalRefreshQueriesCt = _refreshQueries.ReactiveValue
									.Subscribe (refreshObjects);
								}

								if (_bonusesCt == null) {
									_bonusesCt = _bonuses.ReactiveValue
									.Subscribe (bonus => {
										// A bonus event triggers a reload only when its parameters
										// start with "custom_action", "reloadobjects"; a third
										// parameter names one object, so [custom_action,
										// reloadobjects, 17] requests object 17 with reloadOnly
										// set.
										if (bonus.Parameters.Count >= 2 && bonus.Parameters [0] == "custom_action" && bonus.Parameters [1] == "reloadobjects") {
											if (bonus.Parameters.Count > 2) {
												int id = bonus.Parameters [2].ToInt32 ();
												requestAllObjects (null, reloadOnly: true, objectId: id);
											} else {
												requestAllObjects ();
											}
										}
									});
								}

								if (_refreshObjectsQueryCt == null) {
									// Skip(1) ignores the current mode; any later mode switch
									// triggers a full refresh with no single object.
									_refreshObjectsQueryCt = _isEditor.ReactiveValue.Skip (1).Subscribe (_ => refreshObjects (new LocationObjectsRefreshQuery (true, -1)));
								}
							}
						});
				}
			}
		}


		/// <summary>
		/// Editing entry point; like the other setters it marks the location dirty.
		/// </summary>
		public void SetName(string newName)
		{
			_locationNameProp.Value = newName;
			onDirty();
		}
		
		/// <summary>
		/// Copies into a new list so the property receives a different instance and notifies
		/// subscribers; the neighbour list must be loaded and index must lie within it.
		/// </summary>
		public void SetNeighbour(int index, int newVal)
		{
			var neighbours = new List<int>();
			for (int i = 0; i < _neighboursProp.Value.Count; i++) {
				neighbours.Add (_neighboursProp.Value [i]);
			}
			neighbours [index] = newVal;
			_neighboursProp.Value = neighbours;
			onDirty();
		}

		private void onDirty()
		{
			_isDirty.Value = true;
		}

		/// <summary>
		/// Both key forms are "a_b" strings: object 7 of type 3 gives "7_3" and cell (4, 2) gives
		/// "4_2"; they live in separate dictionaries, so equal strings never meet.
		/// </summary>
		private string getKey( uint id, uint typeId ) {
			return $"{id}_{typeId}";
		}

		private string getKey( int x, int y ) {
			return $"{x}_{y}";
		}
		/// <summary>
		/// Fetches object-type descriptions for this location and reconciles shown objects. Game
		/// mode sends one request built from the configured URL; editor mode sends two admin
		/// requests, types then actions, with the editor cookie and assembles a Location from them.
		/// onFinishCallback runs after processing, even when replies can't be parsed, but not on
		/// HTTP errors.
		/// </summary>
		private void requestAllObjects (System.Action onFinishCallback = null, bool reloadOnly=false, int objectId=-1, string postfix=null)
		{
			if (!_isEditor.Value) {
				// The configured URL is unescaped, cut before "&v=", and "locationdata" becomes
				// "objecttype"; "host/p?t=locationdata&v=12" with id 5 and reloadOnly becomes
				// "host/p?t=objecttype&u=5&r=1".
				string withoutKey = UnityWebRequest.UnEscapeURL (_objecttypesXmlUrl.Value);
				if (withoutKey.Contains ("&v=")) {
					withoutKey = withoutKey.Split (new string[] {"&v="}, StringSplitOptions.None) [0];
				}
				if (withoutKey.Contains ("locationdata")) {
					withoutKey = withoutKey.Replace ("locationdata", "objecttype");
				}
				string url = $"{withoutKey}&u={Id}";
				if (reloadOnly) {
					url += $"&r=1";
				}
				if (objectId >= 0) {
					url = $"{url}&o={objectId}";
				}
				if (!string.IsNullOrEmpty (postfix)) {
					url += postfix;
				}


				_objectTypesLoadingCt = _server.GetRequestStringObservable (url)
					.Take(1)
					.Subscribe(str => {
						Root root = null;
						try {
							root = str.ToXml<Root>();
						} catch (Exception) {
							UnityEngine.Debug.LogError($"Can't parse! {str}");
							root = new Root { Location = new List<XmlModels.Location.Objects.Location> () };
						}
						// An answer that can't be parsed reads as one with no locations, so the load still finishes.
						foreach (var location in root.Location) {
							int locationId = location.LocID.ToInt32 ();
							if (locationId != Id) {
								continue;
							}

							string locName = location.Title;
							_locationNameProp.Value = locName;

							ServerCoordinates = new Vector2Int (location.LocX.ToInt32 (), location.LocY.ToInt32 ());

							// Fullness follows the arguments: a single objectId gives One,
							// otherwise reloadOnly gives Reloaded, otherwise All.
							LocationIdXmlNodePair settedObjectTypes = new LocationIdXmlNodePair (locationId, location, objectId >= 0 ? Fullness.One : reloadOnly ? Fullness.Reloaded : Fullness.All, objectId);

							var locObjects = location.Locobjects;
							var objectTypes = locObjects.Type;

							bool needPeriodicReloads = false;

							foreach (var type in objectTypes) {
								if (type.Reload_period.ToInt32 () == 1) {
									needPeriodicReloads = true;
								}
							}

							if (Convert.ToInt32(location.LocPeriodObject.Present) == 1) {
								needPeriodicReloads = true;
							}

							_isPresent = Convert.ToInt32(location.LocPeriodObject.Present)==1;
							if (needPeriodicReloads) {
								turnOnPeriodicReloads();
							}else {
								turnOffPeriodicReloads();
							}

							// ReloadOnly is true only for a reload reply of this location whose
							// period object is present.
							_objectTypes.Value = new LocationIdXmlNodePairBoolPair(
								settedObjectTypes,
								reloadOnly && Id == location.LocID.ToInt32 () && (Convert.ToInt32(location.LocPeriodObject.Present)) == 1);
							
							processObjects (_objects, _objectsRemoved, _objectsServiceUpdates, _showedObjects);
						}
						if (onFinishCallback != null) {
							onFinishCallback ();
						}
					}, exception => {
						_httpExceptions.Publish (exception);
					});
			} else {
				// Admin requests carry a random rnd value so each URL differs.
				string url = NetworkExtensions.FormatAdminUrl($"/mods/scripts/locobjectsxml.php?t=objecttype&u={Id}&rnd={UnityEngine.Random.Range(1000,10000)}");

				_objectTypesLoadingCt = _server.GetRequestStringObservable (url, _editorCookieString.Value)
					.Take(1)
					.Subscribe(typesStr => {
						// The types handle is disposed and cleared before the actions request
						// starts, so only one of the two handles is live at a time.
						_objectTypesLoadingCt?.Dispose();
						_objectTypesLoadingCt = null;
						url = NetworkExtensions.FormatAdminUrl($"/mods/scripts/locobjectsxml.php?t=actions&u={Id}&rnd={UnityEngine.Random.Range(1000,10000)}");

						_actionsLoadingCt = _server.GetRequestStringObservable (url, _editorCookieString.Value)
							.Take(1)
							.Subscribe(objectsStr => {
								_actionsLoadingCt?.Dispose();
								_actionsLoadingCt = null;

								XmlModels.Location.ObjectTypes.Editor.Root typesRoot = null;
								try {
									typesRoot = typesStr.ToXml<XmlModels.Location.ObjectTypes.Editor.Root>();
								} catch (Exception) {
									UnityEngine.Debug.LogError($"Can't parse types! {typesStr}");
								}

								XmlModels.Location.ObjectActions.Editor.Root objectsRoot = null;
								try {
									objectsRoot = objectsStr.ToXml<XmlModels.Location.ObjectActions.Editor.Root>();
								} catch (Exception) {
									UnityEngine.Debug.LogError($"Can't parse actions! {objectsStr}");
								}

								// An answer that can't be parsed adds nothing, but the load still finishes.
								if (typesRoot == null || objectsRoot == null) {
									if (onFinishCallback != null) {
										onFinishCallback ();
									}
									return;
								}

								// The editor replies carry no location header, so a Location is
								// assembled with this id, the two lists and a period object marked
								// absent, which keeps periodic reloads off.
								VelroLix.XmlModels.Location.Objects.Location location = new VelroLix.XmlModels.Location.Objects.Location();
								XmlModels.Location.Objects.Locobjects locObjects = new XmlModels.Location.Objects.Locobjects();
								locObjects.Type = typesRoot.Type;
								VelroLix.XmlModels.Location.Objects.Actions objectActions = new VelroLix.XmlModels.Location.Objects.Actions();
								objectActions.Action = objectsRoot.Action;

								location.LocID = Id.ToString();
								location.Locobjects = locObjects;
								location.Actions = objectActions;
								location.LocPeriodObject = new LocPeriodObject();
								location.LocPeriodObject.Present = "0";

								LocationIdXmlNodePair settedObjectTypes = new LocationIdXmlNodePair (Id, location, Fullness.All, objectId);

								turnOffPeriodicReloads ();

								if (_objectTypes == default(ReactiveProperty<LocationIdXmlNodePairBoolPair>)) {
									UnityEngine.Debug.LogError ($"_objectTypes == default");
								}
								if (location == null) {
									UnityEngine.Debug.LogError ($"location == default");
								}
								if (location.LocID == default(string)) {
									UnityEngine.Debug.LogError ($"location.LocID == default");
								}
								if (location.LocPeriodObject == null) {
									UnityEngine.Debug.LogError ($"location.LocPeriodObject == default");
								}
								_objectTypes.Value = new LocationIdXmlNodePairBoolPair(
									settedObjectTypes,
									false);

								processObjects (_objects, _objectsRemoved, _objectsServiceUpdates, _showedObjects);
								if (onFinishCallback != null) {
									onFinishCallback ();
								}
							}, exception => {
								_httpExceptions.Publish (exception);
							});
					}, exception => {
						_httpExceptions.Publish (exception);
					});
			}
		}

		IDisposable _objectTypesLoadingCt;
		IDisposable _actionsLoadingCt;
		IDisposable _periodicRefreshesCt;

		void turnOnPeriodicReloads()
		{
			NeedPeriodicReloads = true;
		}

		void turnOffPeriodicReloads()
		{
			NeedPeriodicReloads = false;
		}

		/// <summary>
		/// A query for one object reloads only if that object is currently shown; otherwise all
		/// types are requested when query.All is set and only reloadable types when it is not.
		/// </summary>
		void refreshObjects( LocationObjectsRefreshQuery query ) {
			if (query.ObjectId >= 0) {
				var foundObjectInfo = this.ShowedObjects.Where (a => a.Object.Id == query.ObjectId);
				if (foundObjectInfo.Any ()) {
					requestAllObjects (reloadOnly: true, objectId: query.ObjectId);
				}
			} else {
				requestAllObjects (reloadOnly: !query.All);
			}
		}

		/// <summary>
		/// Only sends the request to the commands provider; nothing in this class reads the reply.
		/// </summary>
		private void fetchLocationInfo(int locationId)
		{
			_caCommandsProvider.RequestMapCellInfosById(locationId);
		}

		/// <summary>
		/// Same join as processObjects, reconciled with filterPeriodic instead of filter.
		/// </summary>
		private void processObjectsPeriodic (Dictionary<string, MapObjectsStruct> objectsDict, TypeObjectPairReactiveStatelessValue removeCommands, ObjectsServiceUpdateReactiveStatelessValue objectsServiceUpdates, List<TypeObjectPair> showed )
		{
			if ( this._objectTypes.Value == null ) {
				return; // XML has not parsed yet
			}
			if (objectsDict == null) {
				return; // objects hash has not loaded yet
			}
			LocationIdXmlNodePair description = _objectTypes.Value.Pair;

			var allPossibleObjectTypes = description.Location.Locobjects.Type;
			var allActions = description.Location.Actions.Action;
			// Objects with extended info (name, description, action, icon links)
			var all = allPossibleObjectTypes.Join (
				objectsDict,
				xml => xml.Id,
				o => o.Value.Type.Id.ToString(),
				(xml, o) => new TypeObjectPair(xml, o.Value))
				.Where(p => p.Object.LocationId != 0).ToList();

			filterPeriodic (showed, all, description.Fullness, description.ObjectId, _objectTypes.Value.ReloadOnly, removeCommands);

			if (all.Any()) {
				objectsServiceUpdates.Publish( new ObjectsServiceUpdate (all, allActions) );
			}
		}

		/// <summary>
		/// Joins the description's types with the object lookup by type id, comparing the XML id
		/// string with the object's numeric type id as text, drops objects whose LocationId is 0,
		/// reconciles with filter and publishes what remains with all actions.
		/// </summary>
		private void processObjects (Dictionary<string, MapObjectsStruct> objectsDict, TypeObjectPairReactiveStatelessValue removeCommands, ObjectsServiceUpdateReactiveStatelessValue objectsServiceUpdates, List<TypeObjectPair> showed )
		{
			if ( this._objectTypes.Value == null ) {
				return; // XML has not parsed yet
			}
			if (objectsDict == null) {
				return; // objects hash has not loaded yet
			}
			LocationIdXmlNodePair description = _objectTypes.Value.Pair;

			var allPossibleObjectTypes = description.Location.Locobjects.Type;
			var allActions = description.Location.Actions.Action;
			// Objects with extended info (name, description, action, icon links)
			var all = allPossibleObjectTypes.Join (
				objectsDict,
				xml => xml.Id,
				o => o.Value.Type.Id.ToString(),
				(xml, o) => new TypeObjectPair(xml, o.Value))
				.Where(p => p.Object.LocationId != 0).ToList();

			filter (showed, all, description.Fullness, description.ObjectId, _objectTypes.Value.ReloadOnly, removeCommands);

			// filter removes pairs that are already shown unchanged from the list, so the update
			// carries only new or changed pairs.
			if (all.Any()) {
				objectsServiceUpdates.Publish( new ObjectsServiceUpdate (all, allActions) );
			}
		}

		/// <summary>
		/// Compares each shown pair with the received ones by object id, ignoring fullness and
		/// objectId; with a ReloadOnly description, shown pairs whose type has Reload_period 0 are
		/// kept untouched, and the rest are kept and dropped from received when equal, or withdrawn
		/// when changed or missing.
		/// </summary>
		private void filterPeriodic( List<TypeObjectPair> showed, List<TypeObjectPair> recieved, Fullness fullness, int objectId, bool lastPairIsPeriodic, TypeObjectPairReactiveStatelessValue removeCommands) {
			for (int i = 0; i < showed.Count; i++) {
				var currentShowedObject = showed [i];
				if ( lastPairIsPeriodic && currentShowedObject.Type.Reload_period.ToInt32() == 0) {
					continue;
				}
				IEnumerable<TypeObjectPair> sameShowedPair = recieved.Where (o => o.Object.Id == currentShowedObject.Object.Id);
				if ( sameShowedPair.Any() ) {
						TypeObjectPair toShow = sameShowedPair.First ();

					if ( !toShow.Equals(currentShowedObject) ) {
						removeCommands.Publish (currentShowedObject);
						// Decrementing i keeps the loop on the element that moved into the freed
						// slot.
						showed.RemoveAt (i--);
					} else {
						recieved.Remove (toShow);
					}
				} else {
					removeCommands.Publish (currentShowedObject);
					showed.RemoveAt (i--);
				}
			}

			// Add only m new and from xml objects that are not in showed array
			for (int i = 0; i < recieved.Count; i++) {
				// A received pair is added unless a shown pair already has its object id and type
				// id; changed pairs were withdrawn above, so they return here with their new data.
				if (!showed.Any (s => s.Object.Id == recieved[i].Object.Id && s.Object.Type.Id == recieved[i].Type.Id.ToUInt32())) {
					showed.Add (recieved [i]);
				}
			}
		}


		/// <summary>
		/// Reconciles shown pairs with a reply according to its fullness; with All, shown A and B
		/// and received A unchanged and C: B is withdrawn, A is dropped from received, and C is
		/// added to shown and left in received for publishing.
		/// </summary>
		private void filter( List<TypeObjectPair> showed, List<TypeObjectPair> recieved, Fullness fullness, int objectId, bool lastPairIsPeriodic, TypeObjectPairReactiveStatelessValue removeCommands) {
			// A reply for one object can only remove that object, and only when the reply lacks
			// it; other shown objects are untouched.
			if (fullness == Fullness.One) {
				// remove all showed items of type == objectId
				if (!recieved.Where (r => r.Object.Id == objectId).Any ()) {
					var sameShowedObj = showed.Where (s => s.Object.Id == objectId);
					if (sameShowedObj.Any () && (!lastPairIsPeriodic || sameShowedObj.First ().Type.Reload_period.ToInt32() != 0)) {
						removeCommands.Publish (sameShowedObj.First());
						showed.Remove (sameShowedObj.First());
					}
				}
			} else {
				// remove objects by type
				for (int i = 0; i < showed.Count; i++) {
					var currentShowedObject = showed [i];
					// A Reloaded reply covers only types whose Reload is "1"; shown objects of
					// other types are kept.
					if (fullness == Fullness.Reloaded && currentShowedObject.Type.Reload != "1") {
						continue;
					}
					IEnumerable<TypeObjectPair> sameShowedPair = recieved.Where (o => o.Object.Id == currentShowedObject.Object.Id);
					if (sameShowedPair.Any ()) {
						TypeObjectPair toShow = sameShowedPair.First ();

						if (!toShow.Equals (currentShowedObject)) {
							removeCommands.Publish (currentShowedObject);
							showed.RemoveAt (i--);
						} else {
							recieved.Remove (toShow);
						}
					} else {
						removeCommands.Publish (currentShowedObject);
						showed.RemoveAt (i--);
					}
				}
			}

			// Add only m new and from xml objects that are not in showed array
			for (int i = 0; i < recieved.Count; i++) {
				if (!showed.Any (s => s.Object.Id == recieved[i].Object.Id && s.Object.Type.Id == recieved[i].Type.Id.ToUInt32())) {
					showed.Add (recieved [i]);
				}
			}
		}

		/// <summary>
		/// Serializes the current state into a map file of eight blocks in a fixed order, each a
		/// uint32 length that counts its id byte and payload, then the id byte and payload; the
		/// whole is prefixed with its total byte count and compressed. Bin must hold the loaded
		/// map, since it is decompressed for the size log.
		/// </summary>
		public byte[] PackMapFile()
		{
			var bytesList = new List<byte>();

			writeBuildTime(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.BuildTime} = {bytesList.Count}");

			writeSurface(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Surface} = {bytesList.Count}");

			writeObjects(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Objects} = {bytesList.Count}");

			writeTransitions(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Transitions} = {bytesList.Count}");

			writeFlags(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Flags} = {bytesList.Count}");

			writeNeighbours(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Neighbours} = {bytesList.Count}");

			writeAnimations(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Animations} = {bytesList.Count}");

			writeBehaviour(bytesList);
			UnityEngine.Debug.Log( $"After {DataBlockId.Behaviour} = {bytesList.Count}");

			var old = Bin.Decompress();
			List<byte> finalResult = new List<byte>();

			// Blocks totalling 600 bytes give a 604-byte buffer beginning with 600 as a uint32,
			// which is then compressed.
			finalResult.AddRange(BitConverter.GetBytes((uint)bytesList.Count));
			finalResult.AddRange(bytesList);

			UnityEngine.Debug.Log($"Resuls of packing are: {old.Length} (original), {finalResult.Count} (produced)");
			
			return finalResult.ToArray().Compress();
		}

		/// <summary>
		/// Writes each animation as a uint32 record length followed by the record, and the block
		/// length is one id byte plus all records; strings go through getTextBytes, and an Area
		/// access type adds a count byte and one x and one y byte per zone.
		/// </summary>
		void writeAnimations(List<byte> bytesList)
		{
			List<byte> datas = new List<byte>();
			var animationObjects = _objectsProp.ToList().Where(mo => mo.IsAnimation);

			foreach (var mo in animationObjects) {
				List<byte> animation = new List<byte> ();
				animation.AddRange(BitConverter.GetBytes(mo.Id));//4
				animation.AddRange(BitConverter.GetBytes(mo.ActionId));//4
				animation.AddRange (getTextBytes (mo.Name));
				animation.AddRange (getTextBytes (mo.Description));
				// An empty string still writes its two-byte zero length.
				animation.AddRange (getTextBytes (string.Empty));
				animation.AddRange (BitConverter.GetBytes (mo.X));//2
				animation.AddRange (BitConverter.GetBytes (mo.Y));//2
				animation.Add((byte)mo.AccessType);//1
				if (mo.AccessType == MapObjectAccessType.Area) {
					animation.Add( (byte)mo.AccessZone.Count);
					foreach (var zone in mo.AccessZone) {
						var az = zone.Value;
						animation.Add((byte)az.Coords.x);//1
						animation.Add((byte)az.Coords.y);//1
					}
				}
				animation.Add(mo.LayerId);//1
				animation.AddRange(BitConverter.GetBytes(mo.Type.Id));//4
				animation.Add(mo.RepeatDelayMin);//1
				animation.Add(mo.RepeatDelayMax);//1
				animation.Add(mo.InitDelayMin);//1
				animation.Add(mo.InitDelayMax);//1
				// Width, height and rotation are widened to four bytes each.
				animation.AddRange(BitConverter.GetBytes((uint)mo.Width));//4
				animation.AddRange(BitConverter.GetBytes((uint)mo.Height));//4
				animation.AddRange(BitConverter.GetBytes((uint)mo.Rotation));//4
				animation.AddRange(BitConverter.GetBytes(mo.PathIconId));//2
				animation.AddRange(BitConverter.GetBytes(mo.LinkObjectId));//2
				animation.Add(mo.LinkObjectAction);//1
				animation.Add((byte)(mo.AllowHide ? 1 : 0));//1
				animation.Add((byte)mo.RaceId);//1
				animation.Add((byte)(mo.AlwaysShowAnimation ? 1 : 0));//1
				datas.AddRange(BitConverter.GetBytes((uint) animation.Count));
				datas.AddRange(animation);
			}


			bytesList.AddRange(BitConverter.GetBytes((uint) (1 + datas.Count))); 
			bytesList.Add((byte)DataBlockId.Animations);
			bytesList.AddRange(datas);
		}

		/// <summary>
		/// Writes each neighbour id as a uint32 after a fixed block length.
		/// </summary>
		void writeNeighbours(List<byte> bytesList)
		{
			bytesList.AddRange(BitConverter.GetBytes(33u)); 
			bytesList.Add((byte)DataBlockId.Neighbours);
			foreach (int n in Neighbours) {
				bytesList.AddRange (BitConverter.GetBytes ((uint)n));
			}
		}

		void writeFlags(List<byte> bytesList)
		{
			// Length 2 covers the id byte and the single flag byte.
			bytesList.AddRange(BitConverter.GetBytes(2u)); 
			bytesList.Add((byte)DataBlockId.Flags);
			bytesList.Add((byte)5);
		}

		/// <summary>
		/// Same record layout as writeAnimations for the non-animation objects, except each record
		/// starts with the type id instead of the object id.
		/// </summary>
		void writeObjects(List<byte> bytesList)
		{
			List<byte> datas = new List<byte>();
			var objects = _objectsProp.ToList().Where(mo => !mo.IsAnimation);

			foreach (var mo in objects) {
				List<byte> obj = new List<byte> ();
				obj.AddRange(BitConverter.GetBytes(mo.Type.Id));//4
				obj.AddRange(BitConverter.GetBytes(mo.ActionId));//4
				obj.AddRange (getTextBytes (mo.Name));
				obj.AddRange (getTextBytes (mo.Description));
				obj.AddRange (getTextBytes (string.Empty));
				obj.AddRange (BitConverter.GetBytes (mo.X));//2
				obj.AddRange (BitConverter.GetBytes (mo.Y));//2
				obj.Add((byte)mo.AccessType);//1
				if (mo.AccessType == MapObjectAccessType.Area) {
					obj.Add( (byte)(mo.AccessZone.Count*2));
					foreach (var zone in mo.AccessZone) {
						var az = zone.Value;
						obj.Add((byte)az.Coords.x);//1
						obj.Add((byte)az.Coords.y);//1
					}
				}
				obj.Add(mo.LayerId);//1
				obj.AddRange(BitConverter.GetBytes(mo.Type.Id));//4
				obj.Add(mo.RepeatDelayMin);//1
				obj.Add(mo.RepeatDelayMax);//1
				obj.Add(mo.InitDelayMin);//1
				obj.Add(mo.InitDelayMax);//1
				obj.AddRange(BitConverter.GetBytes((uint)mo.Width));//4
				obj.AddRange(BitConverter.GetBytes((uint)mo.Height));//4
				obj.AddRange(BitConverter.GetBytes((uint)mo.Rotation));//4
				obj.AddRange(BitConverter.GetBytes(mo.PathIconId));//2
				obj.AddRange(BitConverter.GetBytes(mo.LinkObjectId));//2
				obj.Add(mo.LinkObjectAction);//1
				obj.Add((byte)(mo.AllowHide ? 1 : 0));//1
				obj.Add((byte)mo.RaceId);//1
				obj.Add((byte)(mo.AlwaysShowAnimation ? 1 : 0));//1
				datas.AddRange(BitConverter.GetBytes((uint) obj.Count));
				datas.AddRange(obj);
			}


			bytesList.AddRange(BitConverter.GetBytes((uint) (1 + datas.Count))); 
			bytesList.Add((byte)DataBlockId.Objects);
			bytesList.AddRange(datas);
		}

		/// <summary>
		/// Each string is its UTF-8 byte count as a ushort followed by the bytes, so "abc" becomes
		/// 3, 0 and three bytes on a little-endian machine; the cast keeps only the low 16 bits of
		/// longer counts.
		/// </summary>
		IEnumerable<byte> getTextBytes (string text) {
			var result = new List<byte>();
			byte[] textBytes = Encoding.UTF8.GetBytes(text);
			result.AddRange(BitConverter.GetBytes((ushort) textBytes.Length));
			result.AddRange(textBytes);
			return result;
		}

		/// <summary>
		/// Walks cells in row-major order and writes each transition as id, x and y bytes, the
		/// destination location id through BitConverter, then destination x and y bytes.
		/// </summary>
		void writeTransitions(List<byte> bytesList)
		{
			int transitionsCount = 0;

			List<byte> datas = new List<byte>();

			for (int i = 0; i < GlobalMapSettings.HexagonsPerLocationX * GlobalMapSettings.HexagonsPerLocationY; i++) {


				// Integer division already floors, so FloorToInt only converts; for a row width of
				// 13 and i = 27 this gives y = 2 and x = 1.
				int y = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
				int x = i % GlobalMapSettings.HexagonsPerLocationX;


				if (ContainsTransition(x, y)) {
					var trans = GetTransitions(x, y);

					foreach (var mt in trans) {
						datas.Add(mt.Id);
						datas.Add(mt.X);
						datas.Add(mt.Y);
						datas.AddRange(BitConverter.GetBytes(mt.DestinationLocId));
						datas.Add(mt.DestinationLocX);
						datas.Add(mt.DestinationLocY);

						transitionsCount++;
					}
				}
			}

			// The length counts the id byte and the one-byte transition count, which keeps only
			// the low 8 bits of the count.
			bytesList.AddRange(BitConverter.GetBytes((uint) (2 + datas.Count))); 
			bytesList.Add((byte)DataBlockId.Transitions);
			bytesList.Add((byte)transitionsCount);
			bytesList.AddRange(datas);
		}

		/// <summary>
		/// Writes one byte per cell in row-major order, the cell's race enum value cast to a byte.
		/// </summary>
		void writeBehaviour(List<byte> bytesList)
		{
			bytesList.AddRange(BitConverter.GetBytes(131u)); 
			bytesList.Add((byte)DataBlockId.Behaviour);

			for (int i = 0; i < GlobalMapSettings.HexagonsPerLocationX * GlobalMapSettings.HexagonsPerLocationY; i++) {
				int y = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
				int x = i % GlobalMapSettings.HexagonsPerLocationX;
				var cell = CellsByLocalCoordinates[new Vector2Int (x, y)];

				CellRaceType type = cell.Race;

				bytesList.Add((byte)type);
			}
		}

		/// <summary>
		/// Writes one byte per cell in row-major order; UnBlocked, NotANeutralZone and NeutralZone
		/// become 1, 128 and 129, and Blocked or any other type becomes 0.
		/// </summary>
		void writeSurface(List<byte> bytesList)
		{
			bytesList.AddRange(BitConverter.GetBytes(131u)); 
			bytesList.Add((byte)DataBlockId.Surface);

			for (int i = 0; i < GlobalMapSettings.HexagonsPerLocationX * GlobalMapSettings.HexagonsPerLocationY; i++) {
				int y = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
				int x = i % GlobalMapSettings.HexagonsPerLocationX;
				var cell = CellsByLocalCoordinates[new Vector2Int (x, y)];

				CellSurfaceType type = cell.SurfaceType;

				int value = 0;
				switch (type) {
					case CellSurfaceType.UnBlocked:
					value = 1;
					break;

					case CellSurfaceType.NotANeutralZone:
					value = 128;
					break;

				case CellSurfaceType.NeutralZone:
					value = 129;
					break;
				}


				bytesList.Add((byte)value);
			}
		}



		/// <summary>
		/// Stamps the time of packing, not the build time read from the loaded map.
		/// </summary>
		private void writeBuildTime(List<byte> bytesList)
		{
			bytesList.AddRange(BitConverter.GetBytes(5u)); 
			bytesList.Add((byte)DataBlockId.BuildTime);
			bytesList.AddRange(BitConverter.GetBytes(DateTime.Now.Get1970Seconds()));
		}
	}
}
