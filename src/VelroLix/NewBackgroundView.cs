/*
 * Shows one location's background image as a pooled mesh and, in the editor, tints it by
 * mouse-over. Initialize takes a renderer from the pool, gives it its own material copy, and
 * places it on the grid cell of the LocationController on the same GameObject. The renderer stays
 * hidden until the map graph emits background bytes, which are decoded into a texture. While
 * editing is on, nested subscriptions follow the editing state and the hovered location id.
 * Deinitialize must follow Initialize: it drops the subscriptions, destroys the texture and
 * material, and returns the renderer to the pool.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using Object = UnityEngine.Object;

namespace VelroLix
{
    public class NewBackgroundView : MonoBehaviour, IService
    {
        [SerializeField]
        private GameObjectPoolContainer _gameObjectPool;
        [SerializeField]
        private MeshRenderer _backgroundPrefab;
        [SerializeField]
        private MyGrid _backgroundGrid;
        [SerializeField]
        private NewLocationGraphValue _mapGraph;
        [SerializeField]
        private ColorValue _editorDefaultColor;
        [SerializeField]
        private ColorValue _editorHighlightColor;
        [SerializeField]
        private ColorValue _editorSelectedColor;
        [SerializeField]
        private EditingStateReactiveStatefulValue _editingState;
        [SerializeField]
        private BoolReactiveStatefulValue _isEditing;
        [SerializeField]
        private IntReactiveStatelessValue _cellMouseOverLocationIdValue;
        [SerializeField]
        private IntReactiveStatefulValue _selectedLocIdInEditor;
        [SerializeField]
        private ConvergenceConnectorValue _convergence;
        
        [SerializeField] 
        private Material _backgroundMaterialPrototype;
        
        private MeshRenderer _backgroundInstance;
        private Material _backgroundMaterialInstance;
        private Texture2D _bg;
        private IDisposable _bgBinCt;
        private IDisposable _editingStateCt;
        private IDisposable _cellMouseOverLocationIdValueCt;
        private IDisposable _isEditingCt;
        private ReactiveProperty<bool> _backgroundIsShowed = new ReactiveProperty<bool>();
        public IObservable<bool> BackgroundIsShowed => _backgroundIsShowed;
        
        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            _backgroundIsShowed.Value = false;

            int selfId = GetComponent<LocationController>().Id.Value;
            _backgroundInstance =
                _gameObjectPool.Interface.GetNewInstanceOf<MeshRenderer>(_backgroundPrefab.gameObject);

            // Each location gets its own copy of the prototype material, so the texture and tint
            // set below stay on this location and do not reach others that use the prototype.
            _backgroundMaterialInstance = Instantiate(_backgroundMaterialPrototype);

            _backgroundInstance.sharedMaterial = _backgroundMaterialInstance;

            _backgroundGrid.PlaceOnGrid(GetComponent<LocationController>().GridCoordinates.Value,
                _backgroundInstance.transform);

            _backgroundInstance.transform.localRotation = Quaternion.identity;

            // Every ILocationIdOwner on the pooled object is stamped with this location's id,
            // because a recycled instance may still carry the id of its previous owner.
            var interfaces = _backgroundInstance.GetComponents<ILocationIdOwner>();
            foreach (var i in interfaces)
            {
                i.LocationId = selfId;
            }

            // The renderer and its object stay off until the first non-null background arrives, so
            // no blank quad is drawn before then.
            _backgroundInstance.enabled = false;
            
            _backgroundInstance.gameObject.SetActive(false);

            // Each new byte array replaces the texture, and the old one is destroyed first so
            // repeated updates do not pile up textures. Null arrays are filtered out, so the last
            // texture stays in place.
            _bgBinCt = _mapGraph.Value.GetBackground(selfId)
                .Where(bin => bin != null)
                .Subscribe(bin =>
                {
                    if (_bg)
                        Destroy(_bg);

                    // The 1x1 size is only a starting size, because LoadImage resizes the texture
                    // to the decoded image. Marking it non-readable drops the CPU-side pixel copy
                    // after upload.
                    _bg = new Texture2D(1, 1, TextureFormat.ARGB32, /*mipChain:*/ false, /*linear:*/ false);
                    if (!_bg.LoadImage(bin, /*markNonReadable:*/ true))
                        Debug.LogError($"Loaction background for {selfId} ({bin.Length} bytes) can't be loaded.");

                    _bg.filterMode = FilterMode.Point;

                    // The texture is set under both property names so that a shader reading either
                    // name receives it.
                    _backgroundMaterialInstance.SetTexture("_BaseMap", _bg);
                    _backgroundMaterialInstance.SetTexture("_MainTex", _bg);

                    _backgroundInstance.gameObject.SetActive(true);
                    _backgroundIsShowed.Value = true;
                    _backgroundInstance.enabled = true;
                });

            // The subscriptions nest three levels deep: editing on or off, then the editing state,
            // then the hovered id. The ??= assignments keep at most one live subscription at each
            // level when a value emits again.
            _isEditingCt = _isEditing.ReactiveValue.Subscribe(isEditing =>
            {
                if (isEditing)
                {
                    _editingStateCt ??= _editingState.ReactiveValue.Subscribe(state =>
                    {
                        switch (state)
                        {
                            case EditingState.Locations:
                            
                                _cellMouseOverLocationIdValueCt ??= _cellMouseOverLocationIdValue.ReactiveValue
                                    .Subscribe(
                                        highlightedId =>
                                        {
                                            //Highlight this location if mouse is pointed on corresponding tile
                                        
                                            if (selfId == _selectedLocIdInEditor.Value)
                                                return;
                                        
                                            // Only unselected locations reach this point. With
                                            // selfId 5, a hovered id of 5 sets the highlight
                                            // colour and any other id resets the default colour.
                                            if(_backgroundMaterialInstance != null)
                                                _backgroundMaterialInstance.SetColor("_BaseColor",
                                                highlightedId == selfId
                                                    ? _editorHighlightColor.Value
                                                    : _editorDefaultColor.Value);
                                        });
                                break;

                            // Any editing state other than Locations stops hover tracking and
                            // restores the white tint.
                            default:
                                _cellMouseOverLocationIdValueCt?.Dispose();
                                _cellMouseOverLocationIdValueCt = null;

                                if(_backgroundMaterialInstance != null)
                                {
                                    _backgroundMaterialInstance.SetColor("_BaseColor", Color.white);
                                }
                                        
                                break;
                        }
                    });
                }
                else
                {
                    // Leaving edit mode restores the tint and disposes both inner subscriptions,
                    // so the ??= guards recreate them when editing turns on again.
                    if(_backgroundMaterialInstance != null)
                    {
                        _backgroundMaterialInstance.SetColor("_BaseColor", Color.white);
                    }
                            
                    _cellMouseOverLocationIdValueCt?.Dispose();
                    _cellMouseOverLocationIdValueCt = null;
                    
                    _editingStateCt?.Dispose();
                    _editingStateCt = null;
                }
            });
        }

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            // The subscriptions are disposed before the texture and material are destroyed, so no
            // callback runs against destroyed objects.
            _bgBinCt?.Dispose();
            _bgBinCt = null;
            
            _isEditingCt?.Dispose();
            _isEditingCt = null;
            
            _editingStateCt?.Dispose();
            _editingStateCt = null;
            
            _cellMouseOverLocationIdValueCt?.Dispose();
            _cellMouseOverLocationIdValueCt = null;

            _backgroundMaterialInstance.SetTexture("_BaseMap", null);

            Destroy(_bg);
            _bg = null;
            Destroy(_backgroundMaterialInstance);
            _backgroundMaterialInstance = null;

            _backgroundInstance.enabled = false;
            // ReactiveProperty emits only when its value changes. Setting true first makes sure
            // subscribers still receive a false, even if no background ever loaded.
            if (!_backgroundIsShowed.Value) _backgroundIsShowed.Value = true;
            _backgroundIsShowed.Value = false;
            _backgroundInstance.gameObject.SetActive(false);
            // The grid removal returns the GameObject that goes back to the pool under the
            // prefab's key.
            _gameObjectPool.Interface.ReturnInstanceToPool(_backgroundPrefab.gameObject, new GameObject[] {
                _backgroundGrid.RemoveFromGrid(_backgroundInstance.transform)
            });

            _backgroundInstance = null;
        }
    }
}
