/*
 * Shows one map object's loadable graphic and, when its ActionId is nonzero, makes it a clickable
 * razmap that fades in on hover and sends an action request to the server. The graphic arrives
 * through one of three InitializeGraphic overloads: bytes deserialized on the main-thread queue,
 * the first non-null value of a reactive property, or a ready LoadableGraphic. All three end by
 * assigning the graphic to the player component. InitializeBehaviour wires the player's mouse
 * callbacks and subscribes to editing-state values that create or destroy per-renderer editor
 * views. A click acts at once if the cell at _pointA is in the object's access zone; otherwise it
 * publishes a path target and acts when the path-end event fires.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Convergence.Abstractions;
using DG.Tweening;
using Prividex.Code.Common;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using Type = VelroLix.XmlModels.Location.Objects.Type;
using Action = VelroLix.XmlModels.Location.Objects.Action;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace VelroLix
{
    public class LoadableGraphicObject : FastUpdatableGridObjectBase, IObjectView, IGridObject, IAlwaysShowable
    {
        /// <summary>
        /// Resting alpha of an actionable object that is not hovered. Hover tweens
        /// _currentRazmapTransparency from here to _finalRazmapTransparency (0.7) over 0.33 s, and
        /// FastUpdate pushes that value to the player each update.
        /// </summary>
        private const float _initialRazmapTransparency = 0.004f;
        private const float _finalRazmapTransparency = 0.7f;
        
        public uint Id { get; private set; }
        public uint TypeId { get; private set; }
        public int LocId { get; private set; }

        public LoadableGraphicPlayer Player => _player;
        
        public Material CustomMaterial
        {
            get => Player.CustomMaterial;
            set => Player.CustomMaterial = value;
        }

        /// <summary>
        /// The setter invokes the new callback at once if a graphic is already loaded, so a
        /// subscriber set after loading still receives it. The observable overload of
        /// InitializeGraphic also invokes it when its load completes.
        /// </summary>
        public System.Action<LoadableGraphic> OnGraphicLoadCallback
        {
            get => _onGraphicLoadCallback;
            set
            {
                _onGraphicLoadCallback = value;
                if (_player.Graphic != null)
                    value?.Invoke(_player.Graphic);
            }
        }

        /// <summary>
        /// Re-runs the load callback with the current graphic so the subscriber can reapply its
        /// placement. It does nothing until a graphic has been assigned.
        /// </summary>
        public void UpdatePosition()
        {
            if (_player.Graphic != null)
                _onGraphicLoadCallback?.Invoke(_player.Graphic);
        }

        /// <summary>
        /// Same as UpdatePosition: re-invokes the load callback, and is a no-op while the player
        /// has no graphic.
        /// </summary>
        public void UpdateLayer()
        {
            if (_player.Graphic != null)
                _onGraphicLoadCallback?.Invoke(_player.Graphic);
        }
        
        public override void SetAlpha(float alpha)
        {
            if (_debugAlpha)
                Debug.Log($"alpha = {alpha}");
            _player.SetAlpha(alpha);
        }
        
        public override float Alpha => _player.Alpha;
        public override float DefaultAlpha { get; set; }
        /// <summary>
        /// Scales the player transform uniformly, then lets an attached
        /// GridObject2DScaleCompensator adjust. An unchanged value skips all work. _size starts at
        /// 0, so setting 0 first does nothing.
        /// </summary>
        public override float Size
        {
            get => _size;
            set
            {
                if (_size != value)
                {
                    _player.transform.localScale = Vector3.one * value;
                    if (GetComponent<GridObject2DScaleCompensator>() != null)
                        GetComponent<GridObject2DScaleCompensator>().CompensateScale();
                    _size = value;
                }
            }
        }
        
        public bool IsAlwaysShowable => _mapObjectStruct.AlwaysShowAnimation;
        
        /// <summary>
        /// True for any object with an action; only these get click handlers and the hover fade.
        /// </summary>
        public bool IsRazmap => _mapObjectStruct.ActionId != 0;

        [SerializeField] private bool _debugAlpha;
        private System.Action<LoadableGraphic> _onGraphicLoadCallback;
        private float _size;
        [SerializeField] private LoadableGraphicPlayer _player;
        private ObjectsService _objectsService;
        private IDisposable _bytesCt;
        [SerializeField] public MapObjectsStruct _mapObjectStruct;
        [SerializeField] private int _graphicId;
        [SerializeField, TextArea(10, 20)] public Type _objectXml;
        [SerializeField] private StringValue _actionUrl;
        [SerializeField] private Vector2IntValue _pointA;
        [SerializeField] private Vector2IntValue _pointB;
        [SerializeField] private NewLocationGraphValue _locationGraph;
        [SerializeField] private Vector2IntUnityEventValue _onPathEndEventValue;
        
        [SerializeField] private ActorViewWrapperEnumerableValue _actors;
        [SerializeField] private BoolReactiveStatefulValue _isEditor;
        [SerializeField] private LoadableGraphicObjectHint _hint;
        [SerializeField] private ConvergenceConnectorValue _convergence;
        [SerializeField] private MainThreadTasksQueuer _mainThreadTasksQueuer;
        [SerializeField] private ObjectsViewsCursorManager _objectsViewsCursorManager;
        [SerializeField] private StringValue _objectInfoNameData;
        [SerializeField] private ObjectTypeReactiveStatefulValue _mouseOverObjectType;
        [SerializeField] private GameObject _editorPrefab;
        [SerializeField] private IntReactiveStatefulValue _editObjectsOnLocation;
        [SerializeField] private BoolReactiveStatefulValue _accessZoneEditing;
        [SerializeField] private EditingStateReactiveStatefulValue _globalEditingState;
        private GameObject[] _editorViews = null;
        
        private bool _graphicIsInitialized;
        private IDisposable _editObjectsOnLocationCt;
        private IDisposable _accessZoneEditingCt;
        private IDisposable _graphicCt;
        private IDisposable _globalEditingStateCt;
        private bool _hovered;
        private Action _action;
        private IDisposable _deserializeGraphicCT;
        private IDisposable _isEditorCt;
        private float _currentRazmapTransparency;
        [SerializeField] private LocationEditorObjectsEditInfoReactiveStatefulVelue _editedObjectInfo;

        /// <summary>
        /// Ignored while a deserialization is pending, that is while _deserializeGraphicCT is
        /// non-null. The result handler clears the handle so a later call can schedule again. It
        /// only applies results whose IsValid is true; an invalid result leaves the player's
        /// current graphic untouched.
        /// </summary>
        public void InitializeGraphic(byte[] bytes, MyStopwatch stopwatch = null, string diagnosticsText = null, string debugInfo = null)
        {
            if (_deserializeGraphicCT != null)
                return;
            _deserializeGraphicCT = _mainThreadTasksQueuer.ScheduleTask<LoadableGraphic>(() => LoadableGraphic.DeserializeCoroutine(bytes, stopwatch, diagnosticsText, debugInfo))
                .Subscribe(lg =>
                {
                    _deserializeGraphicCT?.Dispose();
                    _deserializeGraphicCT = null;
                    if (lg.IsValid)
                    {
                        InitializeGraphic(lg);
                    }
                });
        }

        /// <summary>
        /// Final step of the other two overloads. It sets interactivity from ActionId when the
        /// struct is known, assigns the graphic and enables the player.
        /// </summary>
        public void InitializeGraphic(LoadableGraphic lg)
        {
            if (_mapObjectStruct != null)
                _player.IsInteractable = _mapObjectStruct.ActionId != 0;
            _player.Graphic = lg;
            _player.enabled = true;
        }
        
        /// <summary>
        /// Takes the first non-null value of the property. If it already holds a graphic, the
        /// callback runs inside Subscribe, before ct is stored, so loaded stays true and _bytesCt
        /// stays null. Otherwise the subscription is kept in _bytesCt, which blocks further calls
        /// until the load arrives or DeinitializeGraphic disposes it.
        /// </summary>
        public void InitializeGraphic(ReactiveProperty<LoadableGraphic> lgObservable, int graphicId)
        {
            if (_bytesCt != null)
                return;
            var loaded = false;
            var ct = lgObservable
                .Where(lg => lg != null)
                .Take(1)
                .Subscribe(lg =>
                {
                    loaded = true;
                    _bytesCt = null;
                    
                    InitializeGraphic(lg);
                    if (graphicId == 1190)
                        Debug.Log("4644 (1190) loaded");
                    
                    OnGraphicLoadCallback?.Invoke(lg);
                });
            if (!loaded)
                _bytesCt = ct;
        }

        /// <summary>
        /// Stores the object's data and wires player callbacks. It also sets up the editor-mode
        /// subscriptions; the null checks on the handles keep repeated calls from stacking them.
        /// </summary>
        internal void InitializeBehaviour(ObjectsService objectsService, MapObjectsStruct mapObjectsStruct, int swfId, VelroLix.XmlModels.Location.Objects.Type objectXml, List<Action> actions)
        {
            _graphicIsInitialized = true;
            _graphicId = swfId;
            _objectXml = objectXml;
            if (_objectXml.Reload_period == "1")
                Debug.Log($"Reload_period == 1");
            _objectsService = objectsService;
            _mapObjectStruct = mapObjectsStruct;
            
            if (_mapObjectStruct != null)
                _player.IsInteractable = _mapObjectStruct.ActionId != 0;
            
            Id = mapObjectsStruct.Id;
            TypeId = mapObjectsStruct.Type.Id;
            LocId = mapObjectsStruct.LocationId;
            // Only actionable objects get click handlers. The matching action is the first entry
            // whose string Id equals ActionId; if none matches, _action is left as it was, and
            // processAction returns when its Obj_type is empty.
            if (mapObjectsStruct.ActionId != 0)
            { 
                _player.OnClick = onClick;
                _player.OnRightClick = onRightClick;
                var list = actions
                    .Where(xml => xml.Id == mapObjectsStruct.ActionId.ToString());
                if (list.Any())
                    _action = list.First();
            }

            _player.UseOffset2 = false;
            // Hover handlers are set for every object, but they only act on actionable objects
            // whose LayerId is not 3.
            _player.OnOver = onMouseOver;
            _player.OnNotOver = onMouseNotOver;
            
            // Actionable objects outside layer 3 start at the near-invisible alpha, and FastUpdate
            // keeps driving their alpha from _currentRazmapTransparency. All others get full
            // alpha, and the -1 sentinel makes FastUpdate return immediately.
            if (mapObjectsStruct.ActionId != 0 && mapObjectsStruct.LayerId != 3)
            {
                _player.SetAlpha(_initialRazmapTransparency);
                DefaultAlpha = _initialRazmapTransparency;
                _currentRazmapTransparency = _initialRazmapTransparency;
            }
            else
            {
                _player.SetAlpha(1.0f);
                DefaultAlpha = 1f;
                _currentRazmapTransparency = -1;
            }

            // Under the global Objects state, access-zone editing decides visibility: false shows
            // editor views and true hides them. Any other state drops that inner subscription and
            // hides the views.
            if (_globalEditingStateCt == null)
                _globalEditingStateCt = _globalEditingState.ReactiveValue.Subscribe(state =>
                {
                    switch (state)
                    {
                        case EditingState.Objects:
                            if (_accessZoneEditingCt == null)
                                _accessZoneEditingCt = _accessZoneEditing.ReactiveValue.Subscribe(
                                    accessZoneEditing =>
                                    {
                                        if (accessZoneEditing == false)
                                            enable();
                                        else
                                            disable();
                                    });
                            break;
                        default:
                            _accessZoneEditingCt?.Dispose();
                            _accessZoneEditingCt = null;
                            disable();
                            break;
                    }
                });
            // Second gate on the same _accessZoneEditingCt handle. Whichever subscription fires
            // last with a non-matching value disposes it. For example, with state Objects but
            // editing location 5 while this object is on location 7, this branch disposes the
            // handle and hides the views.
            if (_editObjectsOnLocationCt == null)
                _editObjectsOnLocationCt = _editObjectsOnLocation.ReactiveValue.Subscribe(locId =>
                {
                    if (locId == mapObjectsStruct.LocationId)
                    {
                        if (_accessZoneEditingCt == null)
                            _accessZoneEditingCt = _accessZoneEditing.ReactiveValue.Subscribe(
                                accessZoneEditing =>
                                {
                                    if (accessZoneEditing == false)
                                        enable();
                                    else
                                        disable();
                                });
                    }
                    else
                    {
                        _accessZoneEditingCt?.Dispose();
                        _accessZoneEditingCt = null;
                        disable();
                    }
                });
        }
        
        /// <summary>
        /// Watches player.Graphic through ObserveEveryValueChanged. On every change it destroys the
        /// old editor views and builds one per renderer, parented under this transform, so the
        /// views track the current graphic. Once _graphicCt exists, further enable calls do
        /// nothing.
        /// </summary>
        private void enable()
        {
            if (_graphicCt == null)
                _graphicCt =
                    _player
                        .ObserveEveryValueChanged(p => p.Graphic)
                        .Subscribe(graphic =>
                        {
                            if (_editorViews != null)
                            {
                                foreach (var editorView in _editorViews)
                                    Destroy(editorView);
                                _editorViews = null;
                            }
                            if (graphic != null)
                            {
                                _editorViews = new GameObject[_player.Renderers.Length];
                                for (var i = 0; i < _player.Renderers.Length; i++)
                                {
                                    var editorView = _editorPrefab.InstantiateUnder<LoadableGraphicObjectEditorView>(transform); 
                                    editorView.Initialize(_player.Renderers[i], this);
                                    editorView.OnClick += onEditorViewClick;
                                    _editorViews[i] = editorView.gameObject;
                                }
                            }
                        });
        }

        /// <summary>
        /// Publishes this object's ids and reference when one of its editor views is clicked.
        /// </summary>
        private void onEditorViewClick()
        {
            _editedObjectInfo.Publish(new LocationEditorObjectsEditInfo
            {
                LoadableGraphicObject = this,
                Id = Id,
                TypeId = TypeId,
                LocationId = LocId
            });
        }

        /// <summary>
        /// Destroys the editor views before stopping the graphic watch, so no stale views survive.
        /// It is safe to call repeatedly because both fields are null-checked.
        /// </summary>
        private void disable()
        {
            if (_editorViews != null)
            {
                foreach (var editorView in _editorViews)
                    Destroy(editorView);
                _editorViews = null;
            }
            _graphicCt?.Dispose();
            _graphicCt = null;
        }

        /// <summary>
        /// Re-applies alpha every fast update so the tweened value reaches the player. In editor
        /// mode alpha is forced to 1 while _currentRazmapTransparency keeps its tweened value, so
        /// leaving editor mode restores it.
        /// </summary>
        protected override void FastUpdate()
        {
            if (_currentRazmapTransparency < 0)
                return;
            if (_isEditor.Value)
            {
                SetAlpha(1);
            }
            else
                SetAlpha(_currentRazmapTransparency);
        }
        
        /// <summary>
        /// Handles of the running fade tweens. A non-null handle means that tween is active;
        /// OnComplete or the opposite handler clears it.
        /// </summary>
        Tweener _doTweenFadeInTweenCT;
        Tweener _doTweenFadeOutTweenCT;

        /// <summary>
        /// _hovered turns repeated over events into one transition. It shows the arm cursor and
        /// publishes the object type. It then kills any fade-out and tweens from the current value,
        /// so a half-finished fade continues without a jump. While a fade-in runs, further over
        /// events are ignored.
        /// </summary>
        private void onMouseOver()
        {
            if (_isEditor.Value)
                return;
            
            if (_mapObjectStruct.ActionId != 0 && _mapObjectStruct.LayerId != 3)
            {
                if (_doTweenFadeInTweenCT == null)
                    if (!_hovered)
                    {
                        _hovered = true;
                        _objectsViewsCursorManager.ShowArm();
                        _mouseOverObjectType.Publish(_objectXml);
                        
                        _doTweenFadeOutTweenCT?.Kill();
                        _doTweenFadeOutTweenCT = null;
                        
                        _doTweenFadeInTweenCT = DOTween.To(() => _currentRazmapTransparency,
                                value => _currentRazmapTransparency = value, _finalRazmapTransparency, 0.33f)
                            .OnComplete(() =>
                            {
                                _doTweenFadeInTweenCT = null;
                            });
                    }
            }
        }
        
        /// <summary>
        /// Mirror of onMouseOver. It hides the arm cursor, publishes null as the hovered type,
        /// kills any fade-in and tweens back to the resting alpha.
        /// </summary>
        private void onMouseNotOver()
        {
            if (_isEditor.Value)
                return;
            
            if (_mapObjectStruct.ActionId != 0 && _mapObjectStruct.LayerId != 3)
            {
                if (_doTweenFadeOutTweenCT == null)
                    if (_hovered)
                    {
                        _hovered = false;
                        _objectsViewsCursorManager.HideArm();
                        _mouseOverObjectType.Publish(null);
                        
                        _doTweenFadeInTweenCT?.Kill();
                        _doTweenFadeInTweenCT = null;
                        
                        _doTweenFadeOutTweenCT = DOTween.To(() => _currentRazmapTransparency,
                                value => _currentRazmapTransparency = value, _initialRazmapTransparency, 0.33f)
                            .OnComplete(() =>
                            {
                                _doTweenFadeOutTweenCT = null;
                            });
                    }
            }
        }
        
        /// <summary>
        /// Publishes the object's title for the info window, then opens that window through the UI
        /// manager.
        /// </summary>
        private void onRightClick()
        {
            if (_isEditor.Value)
                return;
            
            _objectInfoNameData.Publish(_objectXml.Title);
            IUiManager iUiManager = _convergence.Value.Ask<IUiManager>();
            iUiManager.OpenArbitraryUi(Uis.ObjectInfo);
        }
        
        
        private bool isActionProcess = false;
        /// <summary>
        /// Needs a hero among the actors; the player cell comes from _pointA. With No_quest equal
        /// to "1", it only shows the localized message.
        /// </summary>
        private void onClick()
        {
            if (_isEditor.Value)
                return;
            
            if (!_actors.Value.Any(a => a.IsHero))
                return;

            var playerCell = _locationGraph.Value.GetCellByCellGlobalCoordinates(_pointA.Value);

            if (_objectXml.No_quest == "1")
            {
                var messageDisplay = _convergence.Value.Ask<IMessageDisplay>();
                messageDisplay.ShowMessage(_convergence.Value.Ask<IRawLocalizationDataProvider>().GetLocalizedString("tavern.no_quests"));
                return;
            }

            // An empty access zone means the object can be used from anywhere. Otherwise the cell
            // at _pointA must be on the object's location and match one zone entry's local
            // coordinates.
            if (_mapObjectStruct.AccessZone.Count == 0 || 
                (_mapObjectStruct.LocationId == playerCell.LocationId &&
                 _mapObjectStruct.AccessZone.Where(
                     kvp => kvp.Value.Coords == playerCell.LocalCoordinates).Any()))
            {
                processAction();
            }
            else
            {
                // Registers onPathCompleted as the only path-end listener, so the action runs when
                // the walk ends.
                _onPathEndEventValue.Value.RemoveAllListeners();
                _onPathEndEventValue.Value.AddListener(onPathCompleted);

                // The default target is the first zone entry, and with one entry no path search is
                // done. With several entries each gets a FindPath through unblocked or neutral
                // cells. The shortest non-null stack wins: zone cells at paths of 4 and 7 cells
                // pick the 4. If every path is null, allFound is set and no target is published.
                var outputCoords = _mapObjectStruct.AccessZone.First().Value.Coords;
                var allFound = false;

                if (_mapObjectStruct.AccessZone.Count > 1)
                {
                    var pathDict = new Dictionary<Vector2Int, Stack<NewLocationGraph.Cell>>();
                    foreach (var (_, value) in _mapObjectStruct.AccessZone)
                    {
                        var coords = value.Coords;
                        var pointB = _locationGraph.Value.GetCellByCellLocalCoordinates(_mapObjectStruct.LocationId, coords);
                        pathDict.Add(coords, _locationGraph.Value.FindPath(playerCell, pointB,
                            CellSurfaceType.UnBlocked | CellSurfaceType.NeutralZone, _actors.Value));
                    }

                    var notNullPaths = pathDict.Where(kvp => kvp.Value != null);
                    if (!notNullPaths.Any())
                        allFound = true;
                    else
                    {
                        outputCoords = notNullPaths.OrderBy(kvp => kvp.Value.Count).First().Key;
                    }
                }

                // Converts the chosen local zone coordinates to the cell's global coordinates and
                // publishes them on _pointB.
                if (!allFound && !_isEditor.Value)
                {
                    var outputCell = _locationGraph.Value.GetCellByCellLocalCoordinates(_mapObjectStruct.LocationId, outputCoords);
                    _pointB.Publish(outputCell.GlobalCoordinates);
                }
            }
        }

        /// <summary>
        /// Removes the listeners first, which makes it one-shot. It then re-checks the zone against
        /// the current _pointA rather than the reported position, so the action only runs if the
        /// player actually stands in the zone.
        /// </summary>
        private void onPathCompleted(Vector2Int position)
        {
            _onPathEndEventValue.Value.RemoveAllListeners();

            var playerCell = _locationGraph.Value.GetCellByCellGlobalCoordinates(_pointA.Value);
            if (_mapObjectStruct.LocationId == playerCell.LocationId &&
                _mapObjectStruct.AccessZone.Where(
                    kvp => kvp.Value.Coords == playerCell.LocalCoordinates).Any())
            {
                processAction();
            }
        }

        /// <summary>
        /// Builds the request from the unescaped action URL plus obj_id and obj_type, prefixed by
        /// the main host URL. Both response and error handlers reset isActionProcess.
        /// </summary>
        private void processAction()
        {
            if (_isEditor.Value)
                return;
            
            // isActionProcess blocks repeat requests until the server responds; it is reset
            // in the success and error handlers and in DeinitializeGraphic.
            if (!isActionProcess)
            {
                if (string.IsNullOrEmpty(_action?.Obj_type))
                    return;

                var mainHostNameProvider = _convergence.Value.Ask<IMainHostNameProvider>();
                var xmlDataProvider = _convergence.Value.Ask<XmlDataProvider>();
                
                var url =
                    $"{UnityWebRequest.UnEscapeURL(_actionUrl.Value)}&obj_id={_mapObjectStruct.Id}&obj_type={_action.Obj_type}";
                Debug.Log($"Clicked! Action: {_mapObjectStruct.ActionId}. url = {url}");
                isActionProcess = true;
                
                xmlDataProvider.FetchAsync(mainHostNameProvider.GetMainHostUrl() + url,
                    xDocument =>
                    {
                        isActionProcess = false;
                        // An empty or missing root ends handling. An absent, empty or "0" error
                        // attribute also leads to no further action; any other error value is
                        // shown as a message.
                        if (xDocument.Root == null || string.IsNullOrEmpty(xDocument.Root.ToString()))
                            return;

                        Debug.Log($"answer: {xDocument.Root}");
                        if (string.IsNullOrEmpty(xDocument.Root.Attribute("error")?.Value) || xDocument.Root.Attribute("error")?.Value == "0")
                        {
                        }
                        else
                        {
                            _convergence.Value.Ask<IMessageDisplay>().ShowMessage(xDocument.Root.Attribute("error").Value);
                        }
                    }
                    , error =>
                    {
                        isActionProcess = false;
                        Debug.LogError($"LoadableGraphicObject: XML document  failed to load, sorry. {error}");
                    }
                    , false);
            }
        }
        
        /// <summary>
        /// Disposes every subscription and clears the graphic and struct, leaving the object
        /// unloaded with the player disabled. Resetting isActionProcess lets a later click send a
        /// request even if one is still in flight.
        /// </summary>
        public void DeinitializeGraphic()
        {
            _graphicIsInitialized = false;
            _mapObjectStruct = null;
            _bytesCt?.Dispose();
            _bytesCt = null;
            _editObjectsOnLocationCt?.Dispose();
            _editObjectsOnLocationCt = null;
            _accessZoneEditingCt?.Dispose();
            _accessZoneEditingCt = null;
            _globalEditingStateCt?.Dispose();
            _globalEditingStateCt = null;
            _graphicCt?.Dispose();
            _graphicCt = null;
            isActionProcess = false;
            _deserializeGraphicCT?.Dispose();
            _deserializeGraphicCT = null;
            _isEditorCt?.Dispose();
            _isEditorCt = null;

            _player.Graphic = null;
            _player.enabled = false;
        }

        /// <summary>
        /// Invokes OnNotOver before clearing it, so a hovered object hides the arm cursor and fades
        /// back. That handler reads _mapObjectStruct, so this must run before DeinitializeGraphic
        /// nulls it. The editing-state subscriptions are released in DeinitializeGraphic, not here.
        /// </summary>
        public void DeinitializeBehaviour()
        {
            _onPathEndEventValue.Value.RemoveAllListeners();
            if (_debugAlpha)
                Debug.LogError("DeinitializeBehaviour!");
            _player.OnNotOver?.Invoke();
            _player.OnClick = null;
            _player.OnRightClick = null;
            _player.OnOver = null;
            _player.OnNotOver = null;

            _objectsService = null;
            
            _graphicCt?.Dispose();
            _graphicCt = null;
            
            _isEditorCt?.Dispose();
            _isEditorCt = null;
        }
    }
}
