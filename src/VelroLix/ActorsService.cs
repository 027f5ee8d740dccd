/*
 * Keeps one pooled actor GameObject per client id in _actors and drives it from map updates.
 * MapUpdate is registered on the map update service's event during Initialize. It creates an actor
 * for a new id, forwards later updates for a known id to that actor's ActorsMoverSM, and refreshes
 * its view; updates that arrive before Initialize are held in a stack and replayed. Creating an
 * actor runs getNewActor, placeActorAtGrid and initializeComponents in that order, and releasing
 * one runs deinitializeComponents and then returnActor. Deinitialize asks every mover to reload
 * and waits across frames until each reports SaveToDestroy before releasing them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class ActorsService : MonoBehaviour, ISingleResponsibilityService
    {
        [SerializeField] private NewLocationGraphValue _mapGraph;
        [SerializeField] private GameObjectPool _gameObjectPool;
        [SerializeField] private GameObject _actorPrefab;
        [SerializeField] private MapUpdateService _mapUpdateService;
        [SerializeField][Tooltip("Чтобы не создавать других актеров, находящихся слишком далеко от нас")] private Vector2IntValue _heroCoordinate;
        [SerializeField][Tooltip("Только в этом радиусе от клетки актера видны другие актеры")] private IntValue _visibleRadius;
        /// <summary>
        /// Init and deinit logging happens when either this local flag or the shared _verboseValue
        /// is set.
        /// </summary>
        [SerializeField] private bool _verbose;
        [SerializeField] private BoolValue _verboseValue;
        /// <summary>
        /// Only updates whose client id equals this value produce the detailed MapUpdate log lines.
        /// </summary>
        [SerializeField] private IntValue _debugActorId;

        /// <summary>
        /// Maps client id to actor object. It is null until Initialize runs and again after a
        /// deinitialization finishes, so id-based calls need a completed Initialize.
        /// </summary>
        private Dictionary<int, GameObject> _actors;
        /// <summary>
        /// Holds map updates received while not initialized; because it is a stack, popping replays
        /// the most recent one first.
        /// </summary>
        private Stack<(MapCellStatus cellStatus, MapClientInfoStruct clientInfo, int locationId, Vector2Int localCoordinates)> _delayedMapUpdates = new Stack<(MapCellStatus cellStatus, MapClientInfoStruct clientInfo, int locationId, Vector2Int localCoordinates)>(); 
        private bool _initialized;
        
        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Unsubscribing first stops new updates from reaching actors that are about to be torn
            // down.
            _mapUpdateService._onMapUpdate.RemoveAllListeners();
            _initialized = false;
            _delayedMapUpdates.Clear();
            if (_actors != null)
            {
                foreach (var kvp in _actors)
                {
                    // The wait below polls each mover's SaveToDestroy flag, which it expects to
                    // become true once the mover is in reload mode.
                    kvp.Value.GetComponent<ActorsMoverSM>().SetReload(true);
                }
            }
            // Runs as a micro coroutine so the wait can span frames; the callback built here is
            // invoked only after every actor has been returned to the pool.
            MainThreadDispatcher.StartUpdateMicroCoroutine(
                waitUntilAllActorsDisabled( //NOTE: нужно дождаться, пока все актеры установятся в SaveToDestroy == true, только после этого уничтожить их
                    onFinishCallback.InvokeAfter(() =>
                    {
                        if (_verbose || _verboseValue.Value)
                            Debug.LogError("ActorsService deinitialized.");
                    })));
        }

        private IEnumerator waitUntilAllActorsDisabled(Action onFinishCallback = null)
        {
            // Checks every actor on each frame; an empty dictionary ends the wait at once.
            while (_actors.Where(a => !a.Value.GetComponent<ActorsMoverSM>().SaveToDestroy).Any())
                yield return null;

            foreach (var kvp in _actors)
                returnActor(takeActorFromGrid(deinitializeComponents(kvp.Value)));
            // The dictionary is cleared only after the loop, so it is not changed while being
            // enumerated.
            _actors.Clear();
            _actors = null;
            onFinishCallback?.Invoke();
        }

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            _actors = new Dictionary<int, GameObject>();
            _initialized = true;
            // _initialized has to be set before this replay, or MapUpdate would push the item
            // straight back onto the stack. The replayed call also drains the rest of the stack
            // through its own loop.
            if (_delayedMapUpdates.Count > 0)
            {
                var item = _delayedMapUpdates.Pop();
                MapUpdate(item.cellStatus, item.clientInfo, item.locationId, item.localCoordinates);
            }
            // Clearing before adding keeps a single MapUpdate listener even if Initialize runs
            // more than once.
            _mapUpdateService._onMapUpdate.RemoveAllListeners();
            _mapUpdateService._onMapUpdate.AddListener(MapUpdate);
            if (_verbose || _verboseValue.Value)
                Debug.LogError("ActorsService initialized.");
            onFinishCallback?.Invoke();
        }

        /// <summary>
        /// Does no work besides invoking the callback.
        /// </summary>
        public void Responsibility(Action onFinishCallback = null, params object[] arguments)
        {
            onFinishCallback?.Invoke();
        }

        /// <summary>
        /// Example: an update for unknown id 42 with any status but Delete creates and places a new
        /// actor, and a later update for 42 goes to that actor's mover instead. A Delete for an id
        /// never seen is ignored.
        /// </summary>
        public void MapUpdate(MapCellStatus cellStatus, MapClientInfoStruct clientInfo, int locationId,
            Vector2Int localCoordinates)
        {
            if (!_initialized)
            {
                // Buffered until Initialize, so nothing reaches the actors in the meantime.
                _delayedMapUpdates.Push((cellStatus, clientInfo, locationId, localCoordinates));
                return;
            }

            // Each popped item re-enters MapUpdate, which finds the stack shorter, so the loop
            // ends once the stack is empty.
            while (_delayedMapUpdates.Count > 0)
            {
                var item = _delayedMapUpdates.Pop();
                MapUpdate(item.cellStatus, item.clientInfo, item.locationId, item.localCoordinates);
            }
            
            // GetCellByCellLocalCoordinates is evaluated only inside this debug message, and only
            // when the id matches.
            if (_debugActorId.Value == clientInfo.Id)
                Debug.Log($"MapUpdate Incoming. id={clientInfo.Id}, status={clientInfo.Status}. Cell status: {cellStatus}. Art = {clientInfo.Art}. Race = {clientInfo.Race}. LocationId = {locationId}. LocalCoordinates = {localCoordinates}. GlobalCoodinates = {_mapGraph.Value.GetCellByCellLocalCoordinates(locationId, localCoordinates).GlobalCoordinates}");
            var actorId = clientInfo.Id;
                        
            if (!_actors.ContainsKey(actorId))
            {
                if (clientInfo.Status != MapClientStatus.Delete)
                {
                    if (_debugActorId.Value == clientInfo.Id)
                        Debug.LogError($"Adding new actor: {clientInfo.Name}[{clientInfo.Level}]");
                    // The actor is placed on its starting cell, which fills the mover's shared
                    // state, before its mover is initialized.
                    _actors.Add(actorId,
                        initializeComponents(placeActorAtGrid(getNewActor(), locationId, localCoordinates,
                            clientInfo.Id)));
                    _actors[actorId].GetComponent<ActorViewHolder>().ApplyView(clientInfo);
                }
            }
            else
            {
                // For a known id the mover handles every status, including Delete; within this
                // class only ActorsDead removes a single entry.
                _actors[actorId].GetComponent<ActorsMoverSM>()
                    .MapUpdate(cellStatus, clientInfo, locationId, localCoordinates);
                _actors[actorId].GetComponent<ActorViewHolder>().ApplyView(clientInfo);
            }

            // Skipped when a Delete arrived for an unknown id, because no entry was created.
            if (_actors.ContainsKey(actorId))
            {
                // Name, level and race are copied only once the holder exposes a non-null view.
                var view = _actors[actorId].GetComponent<ActorViewHolder>().View.Value;
                if (view != null)
                {
                    view.Name = clientInfo.Name;
                    view.Level = clientInfo.Level;
                    view.Race = clientInfo.Race;
                }
            }
        }

        internal void CreateHero(int heroId, int locationId, Vector2Int localCoordinates,
            Vector3ReactiveStatefulValue mapOffset, Vector2IntValue viewGlobalCoordinates,
            Vector2IntReactiveStatefulValue reactiveViewGlobalCoordinates, MapClientInfoStruct clientInfo)
        {
            // An existing actor with the same id is reused; otherwise a new one is created the
            // same way as in MapUpdate.
            if (!_actors.ContainsKey(heroId))
                _actors.Add(heroId, initializeComponents(placeActorAtGrid(getNewActor(), locationId, localCoordinates, heroId)));
            // A new controller component is added on each call.
            var heroController = _actors[heroId].AddComponent<HeroActorController>();
            heroController.MapOffset = mapOffset;
            heroController.ReactiveViewGridPosition = reactiveViewGlobalCoordinates;
            heroController.ViewGridPosition = viewGlobalCoordinates;
            _actors[heroId].GetComponent<ActorViewHolder>().ApplyView(clientInfo);
            // Initialize reads the references set just above, so it has to run after them.
            heroController.Initialize();
        }

        internal void MoveHero(int heroId, int locationId, Vector2Int localCoordinates)
        {
            // Unknown ids are ignored.
            if (_actors.ContainsKey(heroId))
                _actors[heroId].GetComponent<ActorsMoverSM>().HeroMove(locationId, localCoordinates);
        }

        public void ActorsDead(GameObject go)
        {
            returnActor(takeActorFromGrid(deinitializeComponents(go)));
            // The entry is found by comparing the stored objects, which is a linear search over
            // all actors.
            var actorId = _actors.Where(a => a.Value == go).First().Key;
            _actors.Remove(actorId);
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that is not in _actors.
        /// </summary>
        public void ApplyView(int actorId, IActorView view) => _actors[actorId].GetComponent<ActorViewHolder>().ApplyView(view);
        
        public void SetSpeed(int actorId, FloatValue speed) => _actors[actorId].GetComponent<ActorMoveController>().SetSpeed(speed);
        
        /// <summary>
        /// Seeds the mover state from the cell at the given local coordinates. The move controller
        /// starts at the cell's global coordinates, the cell is appended to CellList, and ActorId
        /// and CurrentCell are set.
        /// </summary>
        private GameObject placeActorAtGrid(GameObject gameObject, int locationId, Vector2Int localCoordinates,
            int actorId)
        {
            var graph = _mapGraph.Value;
            var cell = graph.GetCellByCellLocalCoordinates(locationId, localCoordinates);
            gameObject.GetComponent<ActorMoveController>().StartingMovingPoint = cell.GlobalCoordinates;
            var cellList = gameObject.GetComponent<ActorsMoverSMSharedState>().CellList;
            var actorsDislocationStruct = new ActorsDislocationStruct(cell.LocationId, cell.LocalCoordinates, cell.GlobalCoordinates);
            cellList.Add(actorsDislocationStruct);
            gameObject.GetComponent<ActorsMoverSMSharedState>().ActorId = actorId;
            gameObject.GetComponent<ActorsMoverSMSharedState>().CurrentCell = cell;
            return gameObject;
        }

        private GameObject takeActorFromGrid(GameObject gameObject)
        {
            return gameObject;
        }

        private GameObject initializeComponents(GameObject go)
        {
            var communicator = go.GetComponent<ActorsServiceCommunicator>();
            // The communicator's private _service field is set by reflection; renaming that field
            // makes GetField return null, and this line then throws.
            typeof(ActorsServiceCommunicator).GetField("_service",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(communicator, this);
            go.GetComponent<ActorsMoverSM>().Initialize();
            return go;
        }

        private GameObject deinitializeComponents(GameObject go)
        {
            // Teardown reverses initialization: the mover first, then the back reference, then the
            // view holder.
            go.GetComponent<ActorsMoverSM>().Deinitialize();
            var communicator = go.GetComponent<ActorsServiceCommunicator>();
            typeof(ActorsServiceCommunicator).GetField("_service",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(communicator, null);
            go.GetComponent<ActorViewHolder>().Deinitialize();
            return go;
        }

        private GameObject getNewActor()
        {
            var go = _gameObjectPool.GetNewInstanceOf(_actorPrefab);
            // Passing false for worldPositionStays keeps the prefab's local transform under this
            // service.
            go.transform.SetParent(transform, false);
            go.SetActive(true);
            return go;
        }

        private GameObject returnActor(GameObject actorGO)
        {
            actorGO.SetActive(false);
            // Detached from this service's hierarchy before going back to the pool.
            actorGO.transform.SetParent(null, false);
            _gameObjectPool.ReturnInstanceToPool(_actorPrefab, actorGO);
            return actorGO;
        }
    }
}
