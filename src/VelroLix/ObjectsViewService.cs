/*
 * Hands out pooled object views by object-type id and attaches a graphic to each one. Initialize
 * loads the embedded graphic assets, warms the pool with prefab instances and starts the cursor
 * manager. GetObject(int) takes a view through the prototype overload, then gives it either the
 * embedded bytes whose asset name matches the id or a shared reactive property. That property is
 * filled later from an HTTP download, or from the default model if the request fails. Each view
 * handed out is recorded against its prefab until ReturnObject sends it back, and Deinitialize
 * throws if any are still out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class ObjectsViewService : MonoBehaviour, IService
    {
        private TextAsset[] _objectTypePreloadedGraphics;
        /// <summary>
        /// One property per type id that has no embedded asset. It is created on the first request
        /// and reused by later requests for that id, so each id's download starts once. Its value
        /// stays null until a valid graphic arrives.
        /// </summary>
        private Dictionary<int, ReactiveProperty<LoadableGraphic>> _objectTypePostloadedGraphics = new(); 
        
        [SerializeField] private TextAsset _defaultModel;
        [SerializeField] private GameObjectPool _pool;
        [SerializeField] private GameObject _objectPrefab;
        /// <summary>
        /// Count of prefab instances created and returned to the pool during Initialize.
        /// </summary>
        private int _initialNumberOfLoadableGraphicObjectsInPool = 150;
        
        [SerializeField] private StringValue _httpHost;
        [SerializeField] private HttpServer _httpServer;
        [SerializeField] private IntReactiveStatefulValue
            _numberOfGraphicsLoadingsStarted; // Since it's not possible to wait the result on an object-per-object basis because some objects may not be used, loadings are simply counted in order to prevent the wait for the loading of background before presending its proper possible version after post-loading there.
        /// <summary>
        /// Raised once per type id, when that id's property first gets a non-null graphic. A
        /// deserialization that is never valid leaves this count behind the started count.
        /// </summary>
        [SerializeField] private IntReactiveStatefulValue _numberOfGraphicsLoadingsFinished;
        [SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer;
        [SerializeField] private ObjectsViewsCursorManager _ojectsViewsCursorManager;
        
        [SerializeField] private bool _verbose;
        [SerializeField] private BoolValue _verboseValue;
        [SerializeField] private MyStopwatchValue _loadingTimeDiagnosticsStopwatch;
        
        /// <summary>
        /// Maps each handed-out view's GameObject to the prefab it came from, so ReturnObject can
        /// give it back under the right pool key.
        /// </summary>
        private Dictionary<GameObject, GameObject> _instancesToPrototypes;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            _instancesToPrototypes = new Dictionary<GameObject, GameObject>();
            _objectTypePreloadedGraphics =
                Resources.LoadAll<TextAsset>("PreloadedGraphics/ObjectTypes").ToArray();
            _ojectsViewsCursorManager.Initialize();

            List<GameObject> allObjectViews = new List<GameObject>();

            // All instances are taken before any is returned, so none can be handed out twice
            // inside this loop and the pool ends up holding the full batch.
            for (int i = 0; i < _initialNumberOfLoadableGraphicObjectsInPool; i++)
            {
                allObjectViews.Add(_pool.GetNewInstanceOf(_objectPrefab));
            }
            
            for (int i = 0; i < _initialNumberOfLoadableGraphicObjectsInPool; i++)
            {
                _pool.ReturnInstanceToPool(_objectPrefab, allObjectViews[i]);
            }
            
            allObjectViews.Clear();
            
            if (_verbose || _verboseValue.Value)
                Debug.LogError("ObjectsViewService initialized.");
            onFinishCallback?.Invoke();
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Every view from GetObject must have gone through ReturnObject before this point.
            if (_instancesToPrototypes.Count > 0)
                throw new ApplicationException("Someone didn't release their object.");
            
            if (_verbose || _verboseValue.Value)
                Debug.LogError("ObjectsViewService deinitialized.");
            _ojectsViewsCursorManager.Deinitialize();
            onFinishCallback?.Invoke();
        }

        public IObjectView GetObject(int objectTypeId)
        {
            // Every embedded asset name must parse as an integer, or int.Parse throws. For
            // example, an asset named "42" matches id 42. The lazy query runs again for both Any
            // and First.
            IEnumerable<TextAsset> relevantObjects =
                _objectTypePreloadedGraphics.Where(o => int.Parse(o.name) == objectTypeId);
            // Going through the prototype overload registers the view in _instancesToPrototypes.
            // The casts below assume the prefab's IObjectView is a LoadableGraphicObject.
            var result = GetObject(_objectPrefab.GetComponent<IObjectView>());
            (result as Component).gameObject.name = $"Object ({objectTypeId})";

            if (relevantObjects.Any())
            {
                // If it's bundled locally, is preloaded, so that the graphic loaded here.
                (result as LoadableGraphicObject).InitializeGraphic(relevantObjects.First().bytes,
                    _loadingTimeDiagnosticsStopwatch.Value, "Embedded Objects", objectTypeId.ToString());
            }
            else
            {
                // Only the first request for an id starts a download. Later requests bind to the
                // same property, even if it is still empty.
                if (!_objectTypePostloadedGraphics.ContainsKey(objectTypeId))
                {
                    var newReactiveProp = new ReactiveProperty<LoadableGraphic>();
                    string url = _httpHost.Value + "/files/locations/object_types/unity_object_types/" + objectTypeId.Zerofy(8) + ".bytes";
                    IObservable<byte[]> o = _httpServer.GetRequestBytesObservable(url);
                    o.Subscribe(bytes =>
                    {
                        // Deserialization runs through the main-thread queue. An invalid result
                        // leaves the property unset, so views bound to it keep waiting.
                        _mainThreadTasksQueuer.ScheduleTask<LoadableGraphic>(() => LoadableGraphic.DeserializeCoroutine(bytes, _loadingTimeDiagnosticsStopwatch.Value, "Objects", url))
                            .Subscribe(lg =>
                            {
                                if (lg.IsValid)
                                {
                                    newReactiveProp.Value = lg;
                                }
                            });
                    }, _ =>
                    {
                        Debug.LogWarning($"Не хватает арта для объекта: {objectTypeId}");
                        // On a request error, the default model is deserialized instead and the
                        // property is still filled, after a warning with the id is logged.
                        _mainThreadTasksQueuer.ScheduleTask<LoadableGraphic>(() => LoadableGraphic.DeserializeCoroutine(_defaultModel.bytes, _loadingTimeDiagnosticsStopwatch.Value, "Default Object", url))
                            .Subscribe(lg =>
                            {
                                if (lg.IsValid)
                                {
                                    newReactiveProp.Value = lg;
                                }
                            });
                    });
                    _objectTypePostloadedGraphics.Add(objectTypeId, newReactiveProp);
                    // Each started download is counted here, and the finish counter is raised
                    // once, on the property's first non-null value.
                    _numberOfGraphicsLoadingsStarted.Publish(_numberOfGraphicsLoadingsStarted.Value + 1);
                    newReactiveProp
                        .Where(b => b != null)
                        .Take(1)
                        .Subscribe(_ => _numberOfGraphicsLoadingsFinished.Publish(_numberOfGraphicsLoadingsFinished.Value + 1));
                }

                (result as LoadableGraphicObject).InitializeGraphic(_objectTypePostloadedGraphics[objectTypeId],
                    objectTypeId);
            }
            return result;
        }

        public IObjectView GetObject(IObjectView prototype)
        {
            GameObject prefab = (prototype as Component).gameObject;
            IObjectView view = _pool.GetNewInstanceOf<IObjectView>(prefab);
            (view as Component).gameObject.SetActive(true);
            // Dictionary.Add throws if this GameObject is already registered as handed out.
            _instancesToPrototypes.Add((view as Component).gameObject, prefab);
            return view;
        }

        /// <summary>
        /// Detaches the graphic before deactivating the view. A view that did not come from
        /// GetObject makes the lookup throw before anything returns to the pool.
        /// </summary>
        public void ReturnObject(IObjectView view)
        {
            (view as LoadableGraphicObject).DeinitializeGraphic();
            var viewObject = (view as Component).gameObject;
            viewObject.SetActive(false);
            var prefab = _instancesToPrototypes[viewObject];
            _pool.ReturnInstanceToPool(prefab, viewObject);
            _instancesToPrototypes.Remove(viewObject);
        }
    }
}
