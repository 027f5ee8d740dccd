/*
 * Shows one location's background as a pooled mesh with the loaded background texture, placed on
 * the grid at the location's coordinates and tinted in editing mode to mark hover and selection.
 * Initialize subscribes to the texture, the debug flag, neighbour data and the editor's reactive
 * values. Each texture, debug or data change goes through applyTexture, which gives back the
 * previous instance before taking a new one, so the view holds at most one instance at a time. The
 * editor subscriptions recolour whichever instance is current. Deinitialize disposes every
 * subscription, returns the instance and resets all fields.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    /// <summary>
    /// Label slots on the debug background prefab: applyTexture writes this location's id and
    /// coordinates to Center and each neighbour's id and coordinates to the eight labels around it.
    /// </summary>
    public class DebugBackgroundHolder : MonoBehaviour 
    {
        public UnityEngine.UI.Text Center;
        public UnityEngine.UI.Text TopLeft;
        public UnityEngine.UI.Text TopRight;
        public UnityEngine.UI.Text Top;
        public UnityEngine.UI.Text Left;
        public UnityEngine.UI.Text Right;
        public UnityEngine.UI.Text BottomLeft;
        public UnityEngine.UI.Text BottomRight;
        public UnityEngine.UI.Text Bottom;
    }

    public class LocationBackgroundView : MonoBehaviour, IService, ILocationView
    {
        /// <summary>
        /// Initialize sets this to WaitingForData, applyTexture sets Showed once an instance is
        /// placed, and Deinitialize sets Disabled.
        /// </summary>
        public LocationViewState State { get; private set; }
        public bool IsDebug;
        [SerializeField]
        private GameObjectPoolContainer _gameObjectPool = default;
        [SerializeField]
        private MyGrid _backgroundGrid = default;
        [SerializeField]
        private MeshRenderer _backgroundPrefab = default;
        [SerializeField]
        private MeshRenderer _debugBackgroundPrefab = default;
        [SerializeField]
        private ColorValue _editorDefaultColor = default;
        [SerializeField]
        private ColorValue _editorHighlightColor = default;
        [SerializeField]
        private ColorValue _editorSelectedColor = default;
        [SerializeField]
        private EditingStateReactiveStatefulValue _editingState = default;
        [SerializeField]
        private BoolReactiveStatefulValue _isEditing = default;
        [SerializeField]
        private IntReactiveStatelessValue _cellMouseOverLocationIdValue = default;
        [SerializeField]
        private IntReactiveStatefulValue _selectedLocIdInEditor = default;
        private Texture2D _texture;
        [SerializeField]
        private MeshRenderer _backgroundInstance;
        /// <summary>
        /// Records which prefab the current instance came from, so returnTexture gives it back
        /// under the same pool key even if IsDebug has changed since.
        /// </summary>
        private bool _backgroundInstanceIsDebug;
        private IDisposable _ct;
        private IDisposable _ct1;
        private IDisposable _ct2;
        private IDisposable _editingStateCt;
        private IDisposable _cellMouseOverLocationIdValueCt;
        private IDisposable _isEditingCt;
        private IDisposable _selectedLocIdCt;
        /// <summary>
        /// Neighbour location ids from the latest data update; applyTexture reads them only in
        /// debug mode and only when exactly eight are present.
        /// </summary>
        private List<int> _neighbours;

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            State = LocationViewState.WaitingForData;
            var backgroundLoader = GetComponent<BackgroundLoader>();
            // Each non-null texture replaces the stored one and rebuilds the instance;
            // onFinishCallback runs after every such texture, not only the first.
            _ct = backgroundLoader.Background.Where(bg => bg != null)
                .Subscribe(bg => 
                { 
                    _texture = bg; 
                    applyTexture();
                    onFinishCallback?.Invoke(); 
            });
            // ObserveEveryValueChanged checks IsDebug every frame and also emits its current value
            // on subscribe, so applyTexture runs once straight away; with no texture yet it only
            // gives back the old instance, if there is one.
            _ct1 = this.ObserveEveryValueChanged(o => o.IsDebug).Subscribe(newIsDebug => applyTexture());            
            _ct2 = GetComponent<LocationDataMapLoader>().OnDataUpdate
                .Where(s => s != null)
                .Subscribe(source =>
                {
                    _neighbours = source.Neighbours;
                    applyTexture();
                });           
            var idHolder = GetComponent<LocationController>();
            // This subscription and the one on _selectedLocIdInEditor are kept in fields, so
            // Deinitialize disposes them.
            _isEditingCt = _isEditing.ReactiveValue.Subscribe(isEditing =>
            {
                if (isEditing)
                {
                    // ??= keeps a single editing-state subscription even if isEditing emits true
                    // repeatedly; the else branch disposes and nulls it, so the next true
                    // subscribes again.
                    _editingStateCt ??= _editingState.ReactiveValue.Subscribe(state =>
                    {
                        switch(state)
                        {
                            case EditingState.Locations:
                                // In Locations mode each hover change recolours this location: the
                                // highlight colour when the hovered id is its own, the default
                                // colour otherwise. Example: hovering id 7 tints location 7 and
                                // resets every other location that is not selected.
                                _cellMouseOverLocationIdValueCt ??= _cellMouseOverLocationIdValue.ReactiveValue.Subscribe(highlightedId =>
                                {
                                    // The selected location keeps its selected colour, so hover
                                    // changes must not overwrite it.
                                    if (idHolder.Id.Value == _selectedLocIdInEditor.Value)
                                        return;
                                    if (_backgroundInstance != null)
                                        _backgroundInstance.material.SetColor("_BaseColor", highlightedId == idHolder.Id.Value ? _editorHighlightColor.Value : _editorDefaultColor.Value);
                                });
                                break;
                            default:
                                // Leaving Locations mode stops hover tracking and sets the tint
                                // back to white.
                                _cellMouseOverLocationIdValueCt?.Dispose(); _cellMouseOverLocationIdValueCt = null;
                                if (_backgroundInstance != null)
                                {
                                    _backgroundInstance.material.SetColor("_BaseColor", Color.white);
                                }
                                break;
                        }
                    });
                }
                else
                {
                    if (_backgroundInstance != null)
                    {
                        _backgroundInstance.material.SetColor("_BaseColor", Color.white);
                    }
                    _cellMouseOverLocationIdValueCt?.Dispose(); _cellMouseOverLocationIdValueCt = null;
                    _editingStateCt?.Dispose(); _editingStateCt = null;
                }
            });
            // Paints the selected colour when this location becomes the selected one;
            // Renderer.material gives this renderer its own material copy, so the tint stays on
            // this location only.
            _selectedLocIdCt = _selectedLocIdInEditor.ReactiveValue.Subscribe(selectedLocId=>
            {
                if (_backgroundInstance != null && selectedLocId == idHolder.Id.Value)
                    _backgroundInstance.material.SetColor("_BaseColor", _editorSelectedColor.Value);
            });
        }

        private void applyTexture()
        {
            // Giving back the old instance first keeps one pooled instance per view, whatever
            // triggered the rebuild.
            returnTexture();
            // Without a texture nothing is shown, and State keeps its previous value.
            if (_texture == null)
            {
                return;
            }
            var backgroundPrefab = IsDebug ? _debugBackgroundPrefab : _backgroundPrefab;
            _backgroundInstanceIsDebug = IsDebug;
            // The prefab object is also the pool key, which is why returnTexture must pick the
            // same prefab.
            _backgroundInstance = _gameObjectPool.Interface.GetNewInstanceOf<MeshRenderer>(backgroundPrefab.gameObject);
            _backgroundInstance.material.SetTexture("_BaseMap", _texture);
            _backgroundGrid.PlaceOnGrid(GetComponent<LocationController>().GridCoordinates.Value, _backgroundInstance.transform);
            // Rotation is set explicitly after grid placement rather than kept from the pooled
            // object.
            _backgroundInstance.transform.localRotation = Quaternion.identity;
            _backgroundInstance.gameObject.SetActive(true);
            // Only prefabs that carry an ILocationIdOwner get the location id; other prefabs are
            // left as they are.
            var idOwner = _backgroundInstance.GetComponent<ILocationIdOwner>();
            if (idOwner != null)
                idOwner.LocationId = GetComponent<LocationController>().Id.Value;
            // Neighbour order is row by row, with y growing downward: 0 top-left, 1 top, 2
            // top-right, 3 left, 4 right, 5 bottom-left, 6 bottom, 7 bottom-right. Example: at
            // coords (5,5), TopLeft shows (4,4), TopRight (6,4), BottomLeft (4,6) and Bottom
            // (5,6).
            if (IsDebug && _neighbours != null && _neighbours.Count == 8)
            {
                var debugHolder = _backgroundInstance.GetComponent<DebugBackgroundHolder>();
                var locationController = GetComponent<LocationController>();
                var id = locationController.Id.Value;
                var coords = locationController.GridCoordinates.Value;
                debugHolder.Center.text = string.Format("id: {0}. coords: {1}", id, coords);
                debugHolder.TopLeft.text = string.Format("id: {0}. coords: {1}", _neighbours[0], coords - Vector2Int.one);
                debugHolder.TopRight.text = string.Format("id: {0}. coords: {1}", _neighbours[2], coords + Vector2Int.right - Vector2Int.up);
                debugHolder.Top.text = string.Format("id: {0}. coords: {1}", _neighbours[1], coords - Vector2Int.up);
                debugHolder.Left.text = string.Format("id: {0}. coords: {1}", _neighbours[3], coords - Vector2Int.right);
                debugHolder.Right.text = string.Format("id: {0}. coords: {1}", _neighbours[4], coords + Vector2Int.right);
                debugHolder.BottomLeft.text = string.Format("id: {0}. coords: {1}", _neighbours[5], coords - Vector2Int.right + Vector2Int.up);
                debugHolder.BottomRight.text = string.Format("id: {0}. coords: {1}", _neighbours[7], coords + Vector2Int.one);
                debugHolder.Bottom.text = string.Format("id: {0}. coords: {1}", _neighbours[6], coords + Vector2Int.up);
            }
            State = LocationViewState.Showed;
        }

        private void returnTexture()
        {
            if (_backgroundInstance != null)
            {
                // The instance is deactivated before it goes back, and the pool receives the
                // transform that RemoveFromGrid returns.
                _backgroundInstance.gameObject.SetActive(false);
                var backgroundPrefab = _backgroundInstanceIsDebug ? _debugBackgroundPrefab : _backgroundPrefab;
                _gameObjectPool.Interface.ReturnInstanceToPool(
                    backgroundPrefab.gameObject,
                    _backgroundGrid.RemoveFromGrid(_backgroundInstance.transform)
                );
                _backgroundInstance = null;
            }
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Disposing _ct1 before IsDebug is reset below stops that change from triggering
            // another applyTexture.
            _ct?.Dispose();
            _ct1?.Dispose();
            _ct2?.Dispose();
            _isEditingCt?.Dispose(); _isEditingCt = null;
            _selectedLocIdCt?.Dispose(); _selectedLocIdCt = null;
            // returnTexture must run before _backgroundInstance and _backgroundInstanceIsDebug are
            // cleared, because it needs both to find the instance and its pool key.
            returnTexture();
            State = LocationViewState.Disabled;
            IsDebug = false;
            _texture = null;
            _backgroundInstance = null;
            _backgroundInstanceIsDebug = false;
            _neighbours = null;
            _ct = null;
            _ct1 = null;
            _ct2 = null;
            // The nested editor subscriptions are disposed here too, because disposing
            // _isEditingCt alone does not reach them.
            _cellMouseOverLocationIdValueCt?.Dispose(); _cellMouseOverLocationIdValueCt = null;
            _editingStateCt?.Dispose(); _editingStateCt = null;
            onFinishCallback?.Invoke();
        }
    }
}
