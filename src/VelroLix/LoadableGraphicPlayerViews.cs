/*
 * Builds and drives a three-level view tree for a LoadableGraphic: the main view creates one scene
 * view per scene, and each scene view creates one rendering-sequence view per sequence, each
 * owning a SpriteRenderer. On each update the main view activates only the requested scene, the
 * scene view advances its looping clock and turns it into a frame index, and each sequence view
 * shows that frame's sprite, pivot offset and alpha. Instances come from a GameObjectPool when one
 * is assigned, warmed up per prototype name; otherwise they are instantiated and destroyed
 * directly. Deinitialize returns the instances and destroys each view's material copy.
 */
using System.Collections.Generic;
using VelroLix;
using UnityEngine;

namespace VelroLix
{
    public abstract class LoadableGraphicPlayerViewBase : MonoBehaviour
    {
        #region Pool
        /// <summary>
        /// The warm-up below takes this many instances plus one before returning them all to the
        /// pool.
        /// </summary>
        const int _numberOfEachObjectInPool = 300;

        /// <summary>
        /// Static, so every view of every type shares one name-to-prototype map; the first
        /// prototype registered under a name is used for every later request with that name.
        /// </summary>
        private static Dictionary<string, GameObject> _pooledObjects = new Dictionary<string, GameObject>();

        [SerializeField]
        private GameObjectPool _pool;

        protected GameObject instantiate(GameObject prototype)
        {
            if (_pool != null)
            {
                if (!_pooledObjects.ContainsKey(prototype.name))
                {
                    _pooledObjects.Add(prototype.name, prototype);
                    instantiatePrototypeRecursively(prototype, _numberOfEachObjectInPool);
                }

                return _pool.GetNewInstanceOf(_pooledObjects[prototype.name]);
            }
            else
                return Object.Instantiate(prototype);
        }

        /// <summary>
        /// Holds each instance until the deeper calls return, so the pool is forced to create
        /// distinct objects; the recursion goes times + 1 calls deep.
        /// </summary>
        private void instantiatePrototypeRecursively(GameObject prototype, int times)
        {
            var go = _pool.GetNewInstanceOf(prototype);

            if (times > 0)
                instantiatePrototypeRecursively(prototype, times - 1);

            _pool.ReturnInstanceToPool(prototype, go);
        }

        /// <summary>
        /// With a pool, the prototype must already have passed through instantiate, because the
        /// name lookup expects an entry in the map.
        /// </summary>
        protected void deinstantiate(GameObject prototype, GameObject instance)
        {
            if (_pool != null)
                _pool.ReturnInstanceToPool(_pooledObjects[prototype.name], instance);
            else
                UnityEngine.Object.Destroy(instance);
        }
        #endregion
    }

    // For Graphic

    public abstract class LoadableGraphicPlayerViewGraphicBase : LoadableGraphicPlayerViewBase
    {
        public abstract void _Update(int sceneIndex, float alpha);
    }

    public class LoadableGraphicPlayerMainView : LoadableGraphicPlayerViewGraphicBase
    {
        // graphic --> scenes
        [SerializeField]
        private GameObject _scenePrefab;
        [SerializeField]
        private LoadableGraphicPlayerSceneView[] _sceneViews;

        /// <summary>
        /// Set by the player on a scene switch and by Deinitialize; the next _Update with a valid
        /// index consumes it and lets that scene randomize its start time.
        /// </summary>
        public bool SceneChanged = true;
        /// <summary>
        /// -1 means no scene is active, so the next _Update activates whatever index it receives.
        /// </summary>
        private int _oldSceneIndex = -1;
        /// <summary>
        /// Lets Disable skip repeated deactivation; every _Update that has scene views clears it.
        /// </summary>
        private bool _isDisabled;

        public Material CustomMaterial
        {
            get
            {
                if (_sceneViews == null)
                    return null;

                return _sceneViews[0].CustomMaterial;
            }
            set
            {
                if (_sceneViews == null)
                    return;

                for (int i = 0; i < _sceneViews.Length; i++)
                {
                    _sceneViews[i].CustomMaterial = value;
                }
            }
        }

        internal void Initialize(LoadableGraphic graphic)
        {
            if (graphic.Scenes == null)
                return;

            _sceneViews = new LoadableGraphicPlayerSceneView[graphic.Scenes.Length];
            for (int i = 0; i < graphic.Scenes.Length; i++)
            {
                GameObject go = instantiate(_scenePrefab);
                var view = go.GetComponent<LoadableGraphicPlayerSceneView>();

                // Scene views are parented under this view, so they move with the position the
                // player sets on it.
                go.transform.SetParent(transform);
                go.transform.SetLocalDefaults();

                view.Initialize(i, graphic);

                _sceneViews[i] = view;
            }
        }

        internal void Deinitialize()
        {
            if (_sceneViews != null)
            {
                for (int i = 0; i < _sceneViews.Length; i++)
                {
                    deinstantiate(_scenePrefab, _sceneViews[i].gameObject);
                    _sceneViews[i].Deinitialize();
                }
                _sceneViews = null;
            }

            _oldSceneIndex = -1;
            SceneChanged = true;
        }

        /// <summary>
        /// Example: going from scene 1 to scene 2 deactivates view 1 and activates view 2; an
        /// out-of-range index only deactivates the old view and is stored, so nothing renders until
        /// a valid index arrives.
        /// </summary>
        public override void _Update(int sceneIndex, float alpha)
        {
            if (_sceneViews == null)
                return;

            // check for exceeding the range
            bool rangeCheck = sceneIndex >= 0 && sceneIndex < _sceneViews.Length;

            // set the scene to be placed
            if (sceneIndex != _oldSceneIndex)
            {
                if (_oldSceneIndex >= 0 && _oldSceneIndex < _sceneViews.Length)
                    _sceneViews[_oldSceneIndex].gameObject.SetActive(false);

                if (rangeCheck)
                    _sceneViews[sceneIndex].gameObject.SetActive(true);

                _oldSceneIndex = sceneIndex;
            }

            // then update the scene

            if (rangeCheck)
            {
                if (SceneChanged == true)
                {
                    SceneChanged = false;
                    _sceneViews[sceneIndex].RandomizeStartingFrame();
                }

                _sceneViews[sceneIndex]._Update(sceneIndex, alpha);
            }

            _isDisabled = false;
        }


        /// <summary>
        /// Includes the renderers of every scene, not only the active one.
        /// </summary>
        internal SpriteRenderer[] CollectAllRenderers()
        {
            if (_sceneViews == null)
                return new SpriteRenderer[0];

            var renderers = new List<SpriteRenderer>();
            for (int i = 0; i < _sceneViews.Length; i++)
            {
                renderers.AddRange(_sceneViews[i].CollectRenderers());
            }

            return renderers.ToArray();
        }

        /// <summary>
        /// Deactivates every scene and resets _oldSceneIndex, so the next _Update reactivates the
        /// requested scene even if its index did not change.
        /// </summary>
        internal void Disable()
        {
            if (_isDisabled)
                return;

            if (_sceneViews == null)
                return;

            for (int i = 0; i < _sceneViews.Length; i++)
            {
                _sceneViews[i].gameObject.SetActive(false);
            }
            _isDisabled = true;
            _oldSceneIndex = -1;
        }
    }

    public class LoadableGraphicPlayerSceneView : LoadableGraphicPlayerViewGraphicBase
    {
        [SerializeField]
        private GameObject _sequencePrefab;
        [SerializeField]
        private LoadableGraphicPlayerRenderingSequenceView[] _sequenceViews;
        private int _animationSceneIndex;
        private int _framesCount;
        private int _frameDuration;
        /// <summary>
        /// Seconds per frame, counted in ticks of 1/60 s.
        /// </summary>
        private float _timeInterval;
        private float _timeCounter;
        /// <summary>
        /// Loop length in seconds; the clock in _Update wraps at this value.
        /// </summary>
        private float _totalSequenceTime;
        private bool _randomizeStart;

        public Material CustomMaterial
        {
            get => _sequenceViews[0].CustomMaterial;
            set
            {
                for (int i = 0; i < _sequenceViews.Length; i++)
                {
                    _sequenceViews[i].CustomMaterial = value;
                }
            }
        }

        internal void Initialize(int animationSceneIndex, LoadableGraphic graphic)
        {
            _animationSceneIndex = animationSceneIndex;

            var scene = graphic.Scenes[animationSceneIndex];

            _framesCount = scene.FramesCount;

            _frameDuration = graphic.FrameDuration;
            // Example: FrameDuration 3 and 60 frames give an interval of 0.05 s and a loop of 3 s.
            _timeInterval = 1f / 60f * _frameDuration;
            _totalSequenceTime = _timeInterval * _framesCount;
            _randomizeStart = graphic.RandomizeStart;

            var renderingSequences = scene.Sequences;
            // A scene without sequences gets an empty array, so _Update and CollectRenderers loop
            // over nothing.
            if (renderingSequences == null)
            {
                _sequenceViews = new LoadableGraphicPlayerRenderingSequenceView[0];
                return;
            }

            _sequenceViews = new LoadableGraphicPlayerRenderingSequenceView[renderingSequences.Length];
            for (int i = 0; i < renderingSequences.Length; i++)
            {
                GameObject go = instantiate(_sequencePrefab);
                var view = go.GetComponent<LoadableGraphicPlayerRenderingSequenceView>();

                go.transform.SetParent(transform);
                go.transform.SetLocalDefaults();

                view.Initialize(animationSceneIndex, i, graphic, scene.FramesCount);

                _sequenceViews[i] = view;
            }

        }

        internal void Deinitialize()
        {
            if (_sequenceViews != null)
            {
                for (int i = 0; i < _sequenceViews.Length; i++)
                {
                    deinstantiate(_sequencePrefab, _sequenceViews[i].gameObject);
                    _sequenceViews[i].Deinitialize();
                }
                _sequenceViews = null;
            }

            _animationSceneIndex = 0;
            _frameDuration = 0;
            _timeInterval = 0;
            _timeCounter = 0;
            _totalSequenceTime = 0;
            _randomizeStart = false;
        }

        internal void RandomizeStartingFrame()
        {
            if (_randomizeStart)
                _timeCounter = UnityEngine.Random.Range(0f, 999f);
        }

        public override void _Update(int sceneIndex, float alpha)
        {
            // update time tick
            _timeCounter = (_timeCounter + Time.deltaTime) % _totalSequenceTime;

            // calculate iterator value
            var frameIndex = Mathf.FloorToInt(_timeCounter / _timeInterval);

            // update all sequences
            for (int i = 0; i < _sequenceViews.Length; i++)
            {
                _sequenceViews[i]._Update(frameIndex, alpha);
            }
        }

        internal SpriteRenderer[] CollectRenderers()
        {
            var renderers = new List<SpriteRenderer>();
            for (int i = 0; i < _sequenceViews.Length; i++)
            {
                renderers.AddRange(_sequenceViews[i].CollectRenderers());
            }

            return renderers.ToArray();
        }
    }







    public abstract class LoadableGraphicPlayerSequenceViewBase : LoadableGraphicPlayerViewBase
    {
        public abstract void _Update(int frame, float alpha);
    }

    public class LoadableGraphicPlayerRenderingSequenceView : LoadableGraphicPlayerSequenceViewBase
    {
        [SerializeField]
        private SpriteRenderer _renderer;
        [SerializeField]
        private Sprite[] _sprites;
        [SerializeField]
        private bool _disableTransparency; //this is used for loaded backgrounds, because their transparency was alredy fixed
        [SerializeField]
        private bool _log;
        [SerializeField]
        private bool _debugColor;

        private int _sceneIndex;
        private int _renderingSequenceIndex;
        /// <summary>
        /// Pivot per frame in pixels, divided by the sprite's pixels per unit to give the
        /// renderer's local offset.
        /// </summary>
        private Vector2[] _pivots;
        [SerializeField]
        private Material _defaultMaterial;
        /// <summary>
        /// Per-view copy of the material, so changes to it leave the shared asset alone; it is
        /// destroyed when replaced or on Deinitialize.
        /// </summary>
        private Material _materialCache;

        /// <summary>
        /// -1 makes the first _Update assign a sprite whatever frame it receives.
        /// </summary>
        private int _frameCache = -1;
        private float _alphaCache = -1;

        public Material CustomMaterial
        {
            get => _materialCache;
            // Every assignment instantiates a new copy of the given material and destroys the
            // previous copy.
            set
            {
                if (_materialCache != null)
                    UnityEngine.Object.Destroy(_materialCache);
                _materialCache = UnityEngine.Object.Instantiate(value);
                _renderer.sharedMaterial = _materialCache;
            }
        }

        /// <summary>
        /// Builds one sprite per bit and assigns it to each frame in the bit's range from
        /// FrameStart up to but excluding FrameFinish, so frames no bit covers stay null and show
        /// nothing. The results are stored back on the sequence, so later initializations with the
        /// same graphic reuse them.
        /// </summary>
        internal void Initialize(int sceneIndex, int renderingSequenceIndex, LoadableGraphic graphic, int sequenceLength)
        {
            _materialCache = UnityEngine.Object.Instantiate(_defaultMaterial);
            _renderer.sharedMaterial = _materialCache;

            _sceneIndex = sceneIndex;
            _renderingSequenceIndex = renderingSequenceIndex;

            var bits = graphic.Scenes[sceneIndex].Sequences[renderingSequenceIndex].Bits;

            if (bits == null)
            {
                _sprites = new Sprite[0];
                return;
            }

            _pivots = graphic.Scenes[sceneIndex].Sequences[renderingSequenceIndex].Pivots;

            _sprites = graphic.Scenes[sceneIndex].Sequences[renderingSequenceIndex].Sprites;

            // Reuses sprites and pivots that an earlier initialization stored on the sequence.
            if (_pivots != null && _sprites != null)
                return;

            _sprites = new Sprite[sequenceLength];
            _pivots = new Vector2[sequenceLength];

            for (int i = 0; i < bits.Length; i++)
            {
                var bit = bits[i];
                var area = bit.Area;
                var rect = new Rect(area.X, area.Y, area.Width, area.Height);
                var pivot = new Vector2(bit.PivotX, bit.PivotY);

                // The sprite pivot comes from graphic.Pivot at 100 pixels per unit; the bit's own
                // pivot is applied later as a transform offset instead.
                var sprite = Sprite.Create(graphic.Textures[area.TextureId], rect, graphic.Pivot, 100);

                // Example: FrameStart 4 and FrameFinish 7 fill frames 4, 5 and 6 with this sprite.
                for (int j = bit.FrameStart; j < bit.FrameFinish; j++)
                {
                    _sprites[j] = sprite;
                    _pivots[j] = pivot;
                }
            }

            // save cached variables to an asset (because it's expensive)
            graphic.Scenes[sceneIndex].Sequences[renderingSequenceIndex].Sprites = _sprites;
            graphic.Scenes[sceneIndex].Sequences[renderingSequenceIndex].Pivots = _pivots;
        }

        internal void Deinitialize()
        {
            if (_materialCache != null)
            {
                UnityEngine.Object.Destroy(_materialCache);
                _materialCache = null;
            }

            _sceneIndex = 0;
            _renderingSequenceIndex = 0;
            _pivots = null;
            _sprites = null;
            _renderer.sprite = null;

            _frameCache = -1;
            _alphaCache = -1;
        }

        /// <summary>
        /// Sprite and position change only when the frame changes, and frames at or beyond the
        /// sprite count keep the previous sprite; alpha is written on every call.
        /// </summary>
        public override void _Update(int frame, float alpha)
        {
            if (_log)
            {
            }

            // don't change unnecessarily
            if (frame < _sprites.Length && _frameCache != frame)
            {
                _frameCache = frame;
                var sprite = _sprites[frame];
                // A null sprite resets the offset to zero; a pivot of (50, -20) at 100 pixels per
                // unit moves the renderer by (0.5, -0.2).
                var pivotOffset = sprite != null ? _pivots[frame] / sprite.pixelsPerUnit : Vector2.zero;

                _renderer.transform.localPosition = pivotOffset;
                _renderer.sprite = sprite;
            }

            if (_debugColor)
            {
                Debug.LogFormat("alpha = {0}, _disableTransparency = {1}", alpha, _disableTransparency);
            }

            // update alpha
            _renderer.color = new Color(1, 1, 1, _disableTransparency ? 1 : alpha);
        }

        internal SpriteRenderer[] CollectRenderers()
        {
            return new SpriteRenderer[] { _renderer };
        }
    }
}
