/*
 * Hands out and takes back actor views. GetActor draws a component from a GameObjectPool, wraps it
 * in an ActorViewWrapper and returns a new ActorViewDelegate, registering the pair in two parallel
 * lists and a dictionary. Every later call on that delegate comes back into the internal methods
 * at the end of the class, which find the wrapper and forward to it. The client-info overload
 * picks graphics from preloaded resources, from a cache of earlier downloads, or by fetching a
 * file over HTTP. Initialize must run first, and Deinitialize requires every actor to have been
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class ActorsViewService : MonoBehaviour, IService
    {
        #region Editor
        
        [SerializeField] private ActorArtKVP[] _playersByArtId;
        [SerializeField] private ActorArtKVP[] _mobsByArtId;
        /// <summary>
        /// These are not serialized, so they stay null until Initialize loads them from Resources;
        /// the null checks there load each array only once.
        /// </summary>
        private TextAsset[] _playerPreloadedGraphics;
        private TextAsset[] _mobsPreloadedGraphics;
        /// <summary>
        /// Caches keyed by art id and shared across actors; each value becomes non-null once a
        /// valid graphic for that art has loaded.
        /// </summary>
        [SerializeField] private IntReactiveLoadableGraphicDictionaryValue _playerPostloadedGraphics;
        [SerializeField] private IntReactiveLoadableGraphicDictionaryValue _mobsPostloadedGraphics;
        [SerializeField] private TextAsset _defaultModel;
        [SerializeField] private IntValue _heroId;
        [SerializeField] private ActorViewWrapperEnumerableValue _actorViews;
        [SerializeField] private ActorViewWrapperReactiveListValue _actorViewsReaciveList;
        [SerializeField] private ActorViewContainer _defaultActor;
        [SerializeField] private GameObject _loadableGraphicPlayableActor;
        [SerializeField] private GameObjectPool _pool;
        [SerializeField] private StringValue _httpHost;
        [SerializeField] private HttpServer _httpServer;
        [SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsStarted;
        [SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsFinished;
        [SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer;
        [SerializeField] private bool _verbose;
        [SerializeField] private BoolValue _verboseValue;
        [SerializeField] private MyStopwatchValue _loadingTimeDiagnosticsStopwatch;
        [SerializeField] private IActorViewReactiveStatefulValue _heroViewValue;
        
        #endregion

        /// <summary>
        /// _delegates and _views are added to and removed from together, so the delegate at index i
        /// owns the wrapper at index i; Move, Size and Name rely on this through IndexOf.
        /// </summary>
        private List<ActorViewDelegate> _delegates;
        private List<ActorViewWrapper> _views;
        private Dictionary<ActorViewDelegate, ActorViewWrapper> _viewsByDelegates;
        private int _initialNumberOfLoadableGraphicActorsInPool = 50;
        
        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Every other member depends on these collections, so any call made before Initialize
            // throws on a null collection.
            _delegates = new List<ActorViewDelegate>();
            _views = new List<ActorViewWrapper>();
            _actorViews.Publish(_views);
            _viewsByDelegates = new Dictionary<ActorViewDelegate, ActorViewWrapper>();
            
            if (_playerPreloadedGraphics == null)
                _playerPreloadedGraphics = Resources.LoadAll<TextAsset>("PreloadedGraphics/Players").ToArray();
            
            if (_mobsPreloadedGraphics == null)
                _mobsPreloadedGraphics = Resources.LoadAll<TextAsset>("PreloadedGraphics/Mobs").ToArray();

            var gameObjects = new List<GameObject>();
            
            // All 50 instances are taken before any is handed back, so all 50 are out at once and
            // none is reused within the loop.
            for (var i = 0; i < _initialNumberOfLoadableGraphicActorsInPool; i++) 
                gameObjects.Add(_pool.GetNewInstanceOf(_loadableGraphicPlayableActor));
            
            for (var i = 0; i < _initialNumberOfLoadableGraphicActorsInPool; i++) 
                _pool.ReturnInstanceToPool(_loadableGraphicPlayableActor, gameObjects[i]);
            
            if (_verbose || _verboseValue.Value) Debug.LogError($"{nameof(ActorsViewService)} initialized.");
            onFinishCallback?.Invoke();
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Every actor must come back through ReturnActor before shutdown, and nothing below
            // runs if any remain. Equal counts mean actors were not returned; unequal counts mean
            // the two lists fell out of step.
            if (_delegates.Count > 0 || _views.Count > 0)
            {
                if (_delegates.Count == _views.Count)
                    throw new ApplicationException("Someone didn't release their actor.");
                else
                    throw new ApplicationException("Something wierd happen - delegates count isn't the same as views count on Deinitialize of ActorsViewService");
            }
            
            
            _delegates.Clear();
            _delegates = null;
            _actorViews.Publish(null);
            _views.Clear();
            _views = null;
            _viewsByDelegates.Clear();
            _viewsByDelegates = null;
            
            _actorViewsReaciveList.Value.Clear();
            
            if (_verbose || _verboseValue.Value) Debug.LogError($"{nameof(ActorsViewService)} deinitialized.");
            onFinishCallback?.Invoke();
        }
        
        /// <summary>
        /// The prototype must be a Component, because its GameObject is the pool key, and the
        /// wrapper keeps it so ReturnActor can return the instance under the same key. Delegate and
        /// wrapper are registered in all three collections before any property is set, since each
        /// setter below resolves through those lookups.
        /// </summary>
        public IActorView GetActor(IActorView prototype, MapClientInfoStruct clientInfo, MyGrid grid, Vector2Int gridPosition, float size)
        {
            var gameObject = (prototype as Component).gameObject;
            var actor = _pool.GetNewInstanceOf<IActorView>(gameObject);
            (actor as Component).gameObject.SetActive(true);
            
            var actorDelegate = new ActorViewDelegate(this);
            _delegates.Add(actorDelegate);
            var view = new ActorViewWrapper(gameObject, actor);
            _views.Add(view);
            _viewsByDelegates.Add(actorDelegate, view);

            // Each assignment travels delegate to service to wrapper to instance. IsHero is
            // derived rather than copied: with _heroId at 7, only a client whose Id is 7 becomes
            // the hero.
            actorDelegate.Race = clientInfo.Race;
            actorDelegate.Id = clientInfo.Id;
            actorDelegate.Level = clientInfo.Level;
            actorDelegate.Name = clientInfo.Name;
            actorDelegate.Gender = clientInfo.Gender;
            actorDelegate.IsHero = clientInfo.Id == _heroId.Value;
            actorDelegate.Art = clientInfo.Art;
            
            actorDelegate.PlaceOnGrid(grid, gridPosition);
            actorDelegate.Size = size;
            
            _actorViewsReaciveList.Value.Add(view);
            
            if (actorDelegate.IsHero)
                _heroViewValue.Publish(actorDelegate);
            
            return actorDelegate;
        }

        /// <summary>
        /// The prototype is always the loadable actor prefab. isPlayer is true only for Camper and
        /// Monster; every other race uses the mob sources.
        /// </summary>
        public IActorView GetActor(MapClientInfoStruct clientInfo, MyGrid grid, Vector2Int gridPosition, float size)
        {
            IActorView prototype = null;
            
            var isPlayer = clientInfo.Race == ActorRace.Camper || clientInfo.Race == ActorRace.Monster;

            ReactiveProperty<LoadableGraphic> loadedMatch = null;
            
            // Where is deferred, so each Any() and First() rescans the array. A match is an asset
            // named like the art id, e.g. art 42 matches an asset named "42".
            IEnumerable<TextAsset> textAndPrototypeMatch;
            if (isPlayer)
                textAndPrototypeMatch = _playerPreloadedGraphics.Where(asset => asset.name == clientInfo.Art.ToString());
            else
                textAndPrototypeMatch = _mobsPreloadedGraphics.Where(asset => asset.name == clientInfo.Art.ToString());
            
            // The download cache is consulted only when nothing preloaded matched, so a preloaded
            // asset takes precedence.
            if (!textAndPrototypeMatch.Any())
            {
                if (isPlayer && _playerPostloadedGraphics.Value.ContainsKey(clientInfo.Art))
                    loadedMatch = _playerPostloadedGraphics.Value[clientInfo.Art];
                else if (!isPlayer && _mobsPostloadedGraphics.Value.ContainsKey(clientInfo.Art))
                    loadedMatch = _mobsPostloadedGraphics.Value[clientInfo.Art];
            }
            
            prototype = _loadableGraphicPlayableActor.GetComponent<IActorView>();
            var actor = GetActor(prototype, clientInfo, grid, gridPosition, size);
            var actorDelegate = actor as ActorViewDelegate;
            var view = _viewsByDelegates[actorDelegate];
            
            // Graphics are applied only when the instance is a LoadableGraphicPlayableActor;
            // otherwise the actor is returned without them.
            if (view.PrototypeAndInstance.instance is LoadableGraphicPlayableActor)
            {
                if (textAndPrototypeMatch.Any())
                    (view.PrototypeAndInstance.instance as LoadableGraphicPlayableActor)
                        .Initialize(textAndPrototypeMatch.First().bytes, clientInfo);
                else
                {
                    // A null loadedMatch means no cache entry exists, so a download starts. An
                    // existing entry is reused even while its value is still null, so many actors
                    // share one pending download.
                    if (loadedMatch == null)
                    {
                        var url = isPlayer
                            ? $"{_httpHost.Value}/files/actors/unity_actors/" + clientInfo.Art.Zerofy(8) + ".bytes"
                            : $"{_httpHost.Value}/files/locations/locobots/unity_locobots/" + clientInfo.Art.Zerofy(8) + ".bytes";

                        var text = _httpServer.GetRequestBytesObservable(url);
                        
                        loadedMatch = new ReactiveProperty<LoadableGraphic>();
                        
                        text.Subscribe(bytes =>
                        {
                            // Deserialization is queued onto the main-thread task queue, and only
                            // a result whose IsValid is true is stored.
                            var match = _mainThreadTasksQueuer.ScheduleTask<LoadableGraphic>(() => LoadableGraphic
                                .DeserializeCoroutine(bytes, _loadingTimeDiagnosticsStopwatch.Value, "Actors " + (isPlayer ? "(Players)" : "(Bots)"), url));

                            match.Subscribe(lg =>
                            {
                                if (lg.IsValid)
                                {
                                    loadedMatch.Value = lg;
                                }
                            });
                        }, exception =>
                        {
                            // On a request error, _defaultModel is deserialized instead and stored
                            // under this art id, so later actors with the same art reuse it
                            // without retrying.
                            Debug.Log($"Не хватает арта для {(isPlayer ? "актера" : "моба")}: {clientInfo.Art}");
                            _mainThreadTasksQueuer.ScheduleTask<LoadableGraphic>(() => LoadableGraphic
                                    .DeserializeCoroutine(_defaultModel.bytes, _loadingTimeDiagnosticsStopwatch.Value, "Actor Default Model", url))
                                .Subscribe(lg =>
                                {
                                    if (lg.IsValid)
                                    {
                                        loadedMatch.Value = lg;
                                    }
                                });
                        });
                    
                        // The entry is added before any result arrives, so the next request for
                        // this art finds it in the cache.
                        if (isPlayer)
                            _playerPostloadedGraphics.Value.Add(clientInfo.Art, loadedMatch);
                        else
                            _mobsPostloadedGraphics.Value.Add(clientInfo.Art, loadedMatch);

                        // The finished counter rises at most once per download, on the first
                        // non-null value, via Take(1). If neither the download nor the default
                        // model gives a valid graphic, finished stays behind started.
                        _numberOfGraphicsLoadingsStarted.Publish(_numberOfGraphicsLoadingsStarted.Value + 1);
                        
                        loadedMatch.Where(b => b is not null)
                            .Take(1)
                            .Subscribe(a => _numberOfGraphicsLoadingsFinished.Publish(_numberOfGraphicsLoadingsFinished.Value + 1));
                    }
                    
                    (view.PrototypeAndInstance.instance as LoadableGraphicPlayableActor).Initialize(loadedMatch, clientInfo);
                }
                
            }

            return actor;
        }

        /// <summary>
        /// The argument must be a registered delegate. Any other IActorView makes the cast null,
        /// and the dictionary indexer then throws, as it also does for a delegate that was already
        /// returned.
        /// </summary>
        public void ReturnActor(IActorView view)
        {
            if (view.IsHero)
                _heroViewValue.Publish(null);
            
            var actorDelegate = view as ActorViewDelegate;
            var actorView = _viewsByDelegates[actorDelegate];

            if (actorView.HasInstance())
            {
                // The loadable actor is deinitialized before its GameObject is deactivated and
                // returned under the prototype key it was taken with.
                if (actorView.PrototypeAndInstance.instance is LoadableGraphicPlayableActor)
                    (actorView.PrototypeAndInstance.instance as LoadableGraphicPlayableActor).Deinitialize();
                
                (actorView.PrototypeAndInstance.instance as Component).gameObject.SetActive(false);
                _pool.ReturnInstanceToPool(actorView.PrototypeAndInstance.prototype, (actorView.PrototypeAndInstance.instance as Component).gameObject);
            }
            
            // All four collections drop the actor together, which keeps the list indexes aligned.
            _delegates.Remove(actorDelegate);
            _views.Remove(actorView);
            _viewsByDelegates.Remove(actorDelegate);

            _actorViewsReaciveList.Value.Remove(actorView);
        }

        #region IActorView delegate implementation

        /// <summary>
        /// Move, Size and Name find the wrapper by IndexOf; the others use the dictionary, and both
        /// reach the same wrapper. For an unregistered delegate, IndexOf gives -1 and the list
        /// indexer throws, while the dictionary throws KeyNotFoundException.
        /// </summary>
        internal void Move(ActorViewDelegate actorViewDelegate, Vector3 direction, float magnitude) => 
            _views[_delegates.IndexOf(actorViewDelegate)].Act(direction, magnitude);

        internal void PlaceOnGrid(ActorViewDelegate actorViewDelegate, MyGrid grid, Vector2Int globalCoordinates) =>
            _viewsByDelegates[actorViewDelegate].PlaceOnGrid(grid, globalCoordinates);

        internal void SetLocalPosition(ActorViewDelegate actorViewDelegate, Vector3 currentPosition) =>
            _viewsByDelegates[actorViewDelegate].SetLocalPosition(currentPosition);

        internal void UpdateGridPosition(ActorViewDelegate actorViewDelegate, Vector2Int coordinates) =>
            _viewsByDelegates[actorViewDelegate].UpdateGridPosition(coordinates);

        internal void RemoveFromGrid(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].RemoveFromGrid();

        internal IReadOnlyReactiveProperty<MyGrid> Grid(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Grid;

        internal Vector3 GetLocalPosition(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].GetLocalPosition();

        internal Vector2Int GetGlobalGridPosition(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].GetGlobalGridPosition();

        internal bool IsHero(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].IsHero;

        internal void IsHero(ActorViewDelegate actorViewDelegate, bool value) =>
            _viewsByDelegates[actorViewDelegate].IsHero = value;

        internal void SetAdditionalLocalPositionOffset(ActorViewDelegate actorViewDelegate, Vector3 additionalOffset) =>
            _viewsByDelegates[actorViewDelegate].SetAdditionalLocalPositionOffset(additionalOffset);

        internal ActorRace Race(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Race;

        internal void Race(ActorViewDelegate actorViewDelegate, ActorRace value) =>
            _viewsByDelegates[actorViewDelegate].Race = value;
        
        internal float Alpha(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Alpha;
        
        internal void Alpha(ActorViewDelegate actorViewDelegate, float alpha) =>
            _viewsByDelegates[actorViewDelegate].SetAlpha(alpha);
        
        internal float DefaultAlpha(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].DefaultAlpha;
        
        internal void DefaultAlpha(ActorViewDelegate actorViewDelegate, float defaultAlpha) =>
            _viewsByDelegates[actorViewDelegate].DefaultAlpha = defaultAlpha;
        
        internal float Size(ActorViewDelegate actorViewDelegate) =>
            _views[_delegates.IndexOf(actorViewDelegate)].Size;
        
        internal void Size(ActorViewDelegate actorViewDelegate, float size) =>
            _views[_delegates.IndexOf(actorViewDelegate)].Size = size;

        internal string Name(ActorViewDelegate actorViewDelegate) =>
            _views[_delegates.IndexOf(actorViewDelegate)].Name;
        
        internal void Name(ActorViewDelegate actorViewDelegate, string value) =>
            _views[_delegates.IndexOf(actorViewDelegate)].Name = value;
        
        internal int Id(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Id;
        
        internal void Id(ActorViewDelegate actorViewDelegate, int value) =>
            _viewsByDelegates[actorViewDelegate].Id = value;
        
        internal int Art(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Art;
        
        internal void Art(ActorViewDelegate actorViewDelegate, int value) =>
            _viewsByDelegates[actorViewDelegate].Art = value;
        
        internal int Level(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Level;
        
        internal void Level(ActorViewDelegate actorViewDelegate, int value) =>
            _viewsByDelegates[actorViewDelegate].Level = value;
        
        internal Gender Gender(ActorViewDelegate actorViewDelegate) =>
            _viewsByDelegates[actorViewDelegate].Gender;
        
        internal void Gender(ActorViewDelegate actorViewDelegate, Gender value) =>
            _viewsByDelegates[actorViewDelegate].Gender = value;

        #endregion
    }
}
