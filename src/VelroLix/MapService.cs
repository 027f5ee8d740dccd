/*
 * Keeps map location views and fog-of-war tiles in step with an area estimator. Initialize
 * subscribes to the estimator's four streams and creates the current location. It then starts
 * estimation with _locationCoords and _fogCoords, the same lists that the handlers and removal
 * methods edit later. A fog tile is created on LoadFog and lifted when a location appears under it
 * or on UnloadFog. A predicate given to _preloader.Show reads these collections and the graph to
 * decide when the map is ready, and Deinitialize tears everything down and shows the preloader
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using DG.Tweening;
using VelroLix.XmlModels;
using VelroLix.XmlModels.Location.Objects;
using UnityEngine;
using Action = System.Action;

namespace VelroLix
{
	public class MapService : MonoBehaviour, ISingleResponsibilityService
	{
		#region Settings
		[SerializeField] private GameObjectPoolContainer _gameObjectPool;
		[SerializeField] private GameObject _locationPrefab;
		[SerializeField] private FogOfWarContainer _fogPrefab;
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private MyGrid _fogOfWarGrid;
		[SerializeField] private MapAreaEstimatorContainer _estimator;
		[SerializeField] private IntValue _locationId;
		[SerializeField] private Preloader _preloader;
		[SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsStarted;
		[SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsFinished;
		[SerializeField] private IntValue _updateIntervalInFrames;
		[SerializeField] private bool _verbose;
		[SerializeField] private BoolValue _verboseValue;
		[SerializeField] private FloatValue _mapEstimatorVisibleRatio;
		[SerializeField] private IntGameObjectDictionaryValue _loadedLocations;
		[SerializeField] private BoolValue _needToConnect;
		[SerializeField] private BoolValue _connected;
		#endregion


		public void Initialize(Action callback = null, params object[] arguments)
		{
			// Takes a pooled fog instance, places it on the fog grid, rolls it and records it in
			// _fogs and _fogCoords; Dictionary.Add throws if a fog is already recorded at the
			// coordinate.
			_loadFogCT = _estimator.Interface.LoadFog.Subscribe(coords =>
			{
				var instance = _gameObjectPool.Interface.GetNewInstanceOf((_fogPrefab.Interface as Component).gameObject);
				var fog = instance.GetComponent<IFogOfWar>();

				_fogOfWarGrid.PlaceOnGrid(coords, instance.transform);
				instance.transform.localRotation = Quaternion.identity;

				var localPos = instance.transform.localPosition;
				// Depth follows the cell index 100*y + x, so each tile gets its own z while x
				// stays in 0..99; coords (3, 2) give (200 + 3) * 0.1 = 20.3.
				localPos.z += (100 * coords.y + coords.x) * 0.1f;
				instance.transform.localPosition = localPos;

				fog.Roll();

				_fogs.Add(coords, fog);
				_fogCoords.Add(coords);
			});

			// If a controller exists at the cell, the lift waits until its BackgroundLoader first
			// reports FogMayBeReleased as true; otherwise removeFog gets no wait.
			_unloadFogCT = _estimator.Interface.UnloadFog.Subscribe(coords =>
			{
				IObservable<Unit> locationWait = null;
				var graph = _mapGraph.Value;

				if (graph.ContainsLocationAtCoordinates(coords))
				{
					var locId = graph.GetLocationIdByLocationCoordinates(coords);
					if (_locationControllers.ContainsKey(locId))
					{
						var loc = _locationControllers[locId];
						var loader = loc.GetComponent<BackgroundLoader>();
						locationWait = loader.FogMayBeReleased.Where(thatsRight => thatsRight).Take(1).ToUnitObservable();
					}
				}

				removeFog(coords, locationWait);
			});

			_loadLocationCT = _estimator.Interface.LoadLocation.Subscribe((coords) =>
			{
				var graph = _mapGraph.Value;

				if(!graph.ContainsLocationAtCoordinates(coords))
					return;

				var locId = graph.GetLocationIdByLocationCoordinates(coords);

				// A load is started only if the location is neither loaded nor loading, so
				// repeated events start one load; the controller is created or reused either way.
				if(!graph.GetIsLoaded(locId) && !graph.GetIsLoading(locId))
					graph.LoadLocation(coords);

				getOrCreateLocation(locId);
			});
			_unloadLocationCT = _estimator.Interface.UnloadLocation.Subscribe(coords =>
			{
				var graph = _mapGraph.Value;

				if(!graph.ContainsLocationAtCoordinates(coords))
					return;

				var locId = graph.GetLocationIdByLocationCoordinates(coords);

				// The current location is never unloaded by the estimator, and false defers the
				// controller's teardown until fog has rolled over its cell.
				if (locId == _locationId.Value)
					return;

				removeLocation(locId, false);
			});

			// Created before StartEstimate so _locationCoords already holds the current cell when
			// estimation begins.
			getOrCreateLocation(_locationId.Value);
			_estimator.Interface.StartEstimate(_locationCoords, _fogCoords);

			_numberOfGraphicsLoadingsStarted.Publish(0);
			_numberOfGraphicsLoadingsFinished.Publish(0);
			showPreloader();

			if(_verbose || _verboseValue.Value)
				Debug.LogError("MapService initialized.");

			if (callback == null)
				return;
			callback();
		}

        private readonly Dictionary<int, LocationController> _locationControllers = new Dictionary<int, LocationController>();
        private readonly Dictionary<int, IDisposable> _locationOnUnregisterCts = new Dictionary<int, IDisposable>();
        private readonly Dictionary<Vector2Int, IFogOfWar> _fogs = new Dictionary<Vector2Int, IFogOfWar>();
        private readonly List<Vector2Int> _locationCoords = new List<Vector2Int>();
        private readonly List<Vector2Int> _fogCoords = new List<Vector2Int>();

        private NewLocationGraph _previousMapGraph;

		private IDisposable _playerStatusInfoCT;
		private IDisposable _loadFogCT;
		private IDisposable _unloadFogCT;
		private IDisposable _loadLocationCT;
		private IDisposable _unloadLocationCT;

		/// <summary>
		/// The predicate returns true only when every check below passes;
		/// framesWaitedWhileLocsCount lives in the closure, so each Show counts its own calls.
		/// </summary>
		private void showPreloader()
		{
			var framesWaitedWhileLocsCount = 0;
			_preloader.Show(() =>
			{
				// After Deinitialize the old graph is remembered, so nothing is ready until
				// _mapGraph holds a different graph; the first such check clears the field.
				if(_previousMapGraph != null && (_mapGraph.Value == _previousMapGraph))
					return false;
				_previousMapGraph = null;

				if(_mapGraph.Value == null)
					return false;

				if(_needToConnect.Value && !_connected.Value)
					return false;

				var locId = _locationId.Value;

				if(!_mapGraph.Value.ContainsLocation(locId))
				    return false;

				// While only one location is shown, false is returned for up to
				// _updateIntervalInFrames + 60 calls so neighbours can appear; with an interval of
				// 10 that is 70 calls.
				if (_locationCoords.Count == 1 && framesWaitedWhileLocsCount++ < _updateIntervalInFrames.Value + 60)
				{
					return false;
				}

				var neighboursLocIds = _mapGraph.Value.GetNeightbours(locId);

				if(neighboursLocIds == null)
				    return false;

				var visibleNeighboursCount = 0;
				// Counts neighbours that already have a controller on screen, skipping id 0 and
				// ids the graph lacks.
				for (int i = 0; i < neighboursLocIds.Count; i++)
				{
				    if(neighboursLocIds[i] == 0)
				        continue;
				    
				    if(!_mapGraph.Value.ContainsLocation(neighboursLocIds[i]))
				        continue;

					var neighbourCoords = _mapGraph.Value.GetLocationCoordinates(neighboursLocIds[i]);
					if(_locationCoords.Contains(neighbourCoords))
						visibleNeighboursCount++;
				}

				var neighboursCount = _mapGraph.Value.GetLoadedNeighboursCountOf(locId);

				// The graph's loaded neighbour count must cover every neighbour controller on
				// screen.
				if (neighboursCount < visibleNeighboursCount)
					return false;
				
				// LoadedCount must be at least max(1, controller count); 5 controllers with
				// LoadedCount 4 fails.
				var defaultMinimalLoadedThreshold = 1;
				if(_locationCoords.Count > defaultMinimalLoadedThreshold)
					defaultMinimalLoadedThreshold = _locationCoords.Count;

				if(_mapGraph.Value.LoadedCount < defaultMinimalLoadedThreshold)
					return false;

				return true;
			});
		}

		public void Responsibility(Action onFinishCallback = null, params object[] arguments)
		{
			if (onFinishCallback != null)
				onFinishCallback();
		}

		public void Deinitialize(Action callback = null, params object[] arguments)
		{
			// Estimation and subscriptions stop first so no event can add entries while the
			// collections are emptied.
			_estimator.Interface.StopEstimate();

			_loadFogCT?.Dispose();
			_loadFogCT = null;
			_unloadFogCT?.Dispose();
			_unloadFogCT = null;
			_loadLocationCT?.Dispose();
			_loadLocationCT = null;
			_unloadLocationCT?.Dispose();
			_unloadLocationCT = null;

			// Keys are copied because removeLocation and removeFog edit these dictionaries;
			// removal here is immediate, not deferred.
			var locIds = _locationControllers.Keys.ToArray();
			for (int i = 0; i < locIds.Length; i++)
				removeLocation(locIds[i]);

			var fogCoords = _fogs.Keys.ToArray();
			for (int i = 0; i < fogCoords.Length; i++)
				removeFog(fogCoords[i]);

			_preloader.HideImmediately();

			// The newly shown preloader then waits for a different graph.
			_previousMapGraph = _mapGraph.Value;
			showPreloader();

			if(_verbose || _verboseValue.Value)
				Debug.LogError("MapService deinitialized.");

			if(callback != null)
				callback();
		}

		/// <summary>
		/// Returns the existing controller, or pools a new one under this transform, registers it
		/// everywhere, subscribes to the graph's unregister stream for locId and lifts the fog at
		/// its cell once the background is first shown.
		/// </summary>
		private LocationController getOrCreateLocation(int locId)
		{
			if(!_locationControllers.ContainsKey(locId))
			{
				var locationController = _gameObjectPool.Interface.GetNewInstanceOf<LocationController>(_locationPrefab);
				locationController.transform.SetParent(transform, false);

				var graph = _mapGraph.Value;
				var gridCoords = graph.GetLocationCoordinates(locId);
				_locationControllers.Add(locId, locationController);
                _locationOnUnregisterCts.Add(locId, graph.GetOnUnregsiter(locId).Subscribe(onLocationUnregister));
				_locationCoords.Add(gridCoords);
				
                var controller = locationController.GetComponent<LocationController>();
				controller.Id.Value = locId;
				controller.GridCoordinates.Value = gridCoords;
				controller.Initialize();

				var view = controller.GetComponent<NewBackgroundView>();
				var disposable = view.BackgroundIsShowed
				    .Where(thatsRight => thatsRight)
				    .Take(1)
				    .ToUnitObservable();

				removeFog(gridCoords, disposable);

				_loadedLocations.Value.Add(locId, locationController.gameObject);

				return locationController;
			}

			return _locationControllers[locId];
		}

        private void onLocationUnregister(int locId)
        {
            removeLocation(locId);
        }

		/// <summary>
		/// All bookkeeping is dropped at once, so a new getOrCreateLocation for the id builds a
		/// fresh controller even while this one waits to be pooled; unknown ids are ignored.
		/// </summary>
		private void removeLocation(int locId, bool dontWaitForFor = true)
		{
			if (!_locationControllers.ContainsKey(locId))
				return;
			var locationController = _locationControllers[locId];
            
			var go = locationController.gameObject;

			_locationCoords.Remove(locationController.GridCoordinates.Value);
			_locationControllers.Remove(locId);
            _locationOnUnregisterCts[locId]?.Dispose();
            _locationOnUnregisterCts.Remove(locId);
			_loadedLocations.Value.Remove(locId);

			if (dontWaitForFor)
			{
				locationController.Deinitialize();
				_gameObjectPool.Interface.ReturnInstanceToPool(_locationPrefab, go);
			}
			else // It sucks but whatever..
			{
				Observable.FromMicroCoroutine(() => waitForProbablyFogStartRolling(locationController, go)).Subscribe();
			}
		}

		/// <summary>
		/// After _updateIntervalInFrames frames, pools the controller on the next OnRolled of the
		/// fog at its cell, or at once if none is recorded there.
		/// </summary>
		private System.Collections.IEnumerator waitForProbablyFogStartRolling(LocationController ctrlr, GameObject go)
		{
			for (int i = 0, frames = _updateIntervalInFrames.Value; i < frames; i++)
				yield return null;

			IObservable<Unit> waiter = null;

			if(_fogs.ContainsKey(ctrlr.GridCoordinates.Value))
			{
				var fog = _fogs[ctrlr.GridCoordinates.Value];
				if(fog != null)
					waiter = fog.OnRolled;
			}

			if (waiter != null)
				waiter.Take(1)
				.Subscribe(_ =>
				{
					ctrlr.Deinitialize();
					_gameObjectPool.Interface.ReturnInstanceToPool(_locationPrefab, go);
				});
			else
			{
				ctrlr.Deinitialize();
				_gameObjectPool.Interface.ReturnInstanceToPool(_locationPrefab, go);
			}
		}

		/// <summary>
		/// The tile leaves the grid and both collections now, and is returned to the pool through
		/// the callback given to Lift along with the optional wait.
		/// </summary>
		private void removeFog(Vector2Int coords, IObservable<Unit> readyToVisuallyDisappear = null)
		{
			if (!_fogs.ContainsKey(coords))
				return;

			_fogCoords.Remove(coords);

			var fog = _fogs[coords];
			var instance = _fogOfWarGrid.RemoveFromGrid(coords);

			fog.Lift(readyToVisuallyDisappear, () => _gameObjectPool.Interface.ReturnInstanceToPool((_fogPrefab.Interface as Component).gameObject, instance));
			_fogs.Remove(coords);
		}
	}
}
