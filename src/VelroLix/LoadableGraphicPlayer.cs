/*
 * Drives a layered sprite animation from a LoadableGraphic, and can switch between its scenes. The
 * Graphic setter fills the scene-name lookup and builds the view tree through _view. In deep-hash
 * mode, FastUpdate does this instead when the graphic's hash changes, and deinitialize tears both
 * down. Each fast update folds the alpha factors collected by SetAlpha into _alpha, positions the
 * view from the graphic's offsets, and passes the current scene index and alpha to _view, or
 * disables the view when alpha is not above zero. SceneIndex and SceneName stay in sync through
 * _indicesByNames and flag a scene change on the view. Click and hover checks hit-test each
 * collected SpriteRenderer by reading the texture pixel under the ray, and any alpha above zero
 * counts as a hit.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// used in placing animated backgrounds, cutscene backgrounds (personages are implemented in another way)
namespace VelroLix
{
    public class LoadableGraphicPlayer : FastUpdatableMonoBehaviour, ISpriteRendererClicksListener, ISpriteRendererMouseOverListener
    {
        private readonly Vector2 PlayerOffset = Vector2.zero;
        [SerializeField] private float _alpha = 1;
        /// <summary>
        /// Product of every SetAlpha factor received since the last FastUpdate, reset to 1 once it
        /// is copied into _alpha; calls with 0.5 and 0.4 in one frame give an _alpha of 0.2.
        /// </summary>
        private float _alphaProduct = 1;

        public bool UseOffset2 = true;

        public bool IsInteractable;

        /// <summary>
        /// Filled from _view after each initialize and set to null on deinitialize; the click and
        /// hover checks return false while it is null.
        /// </summary>
        private SpriteRenderer[] _renderers;

        public Transform Transform => transform;
        public System.Action OnClick { get; set; }
        public System.Action OnRightClick { get; set; }
        public System.Action OnOver { get; set; }
        public System.Action OnNotOver { get; set; }
        bool ISpriteRendererClicksListener.IsInteractable => IsInteractable;
        bool ISpriteRendererMouseOverListener.IsInteractable => IsInteractable;

        public SpriteRenderer[] Renderers => _renderers;

        // we can use it either as LoadableGraphic or as a serializable object
        private LoadableGraphic _graphic;

        public LoadableGraphic Graphic
        {
            get
            {
                // A directly assigned graphic takes precedence over the serialized holder's value.
                if (_graphic != null)
                    return _graphic;

                if (_graphicHolder != null)
                    return _graphicHolder.Value;

                return null;
            }
            set
            {
                var prevGr = _graphic;
                _graphic = value;

                // Clearing the graphic tears down the views and the scene lookup.
                if (prevGr != null && value == null)
                    deinitialize();

                // In deep-hash mode the setter only stores the value and FastUpdate rebuilds once
                // the hash differs; otherwise a different non-null graphic is rebuilt at once, and
                // assigning the same instance again does nothing.
                if (!UseDeepHashVerifying && prevGr != value && value != null)
                {
                    if (prevGr != null)
                        deinitialize();
                    initialize(value);
                }
            }
        }

        public int SceneIndex
        {
            get => _sceneIndex;
            set
            {
                // if there is no such scene don't set it
                if (_indicesByNames.ContainsValue(value))
                {
                    // because the code below might prevent us from setting _sceneIndex. and because there is no simply `else` case
                    // we use `changed` boolean
                    var changed = _sceneIndex != value;

                    _sceneIndex = value;
                    // Reverse lookup of the name for this index; each scene position gets exactly
                    // one entry in initialize, so the match is unique.
                    _sceneName = _indicesByNames.Where(kvp => kvp.Value == value).First().Key;

                    if (changed)
                        onSceneChange();
                }
            }
        }
        public string SceneName
        {
            get => _sceneName;
            set
            {
                // if there is no such scene don't set it
                if (_indicesByNames.ContainsKey(value))
                {
                    // because the code below might prevent us from setting _sceneIndex. and because there is no simply `else` case
                    // we use `changed` boolean
                    var changed = _sceneIndex != _indicesByNames[value];

                    _sceneName = value;
                    _sceneIndex = _indicesByNames[value];

                    if (changed)
                        onSceneChange();
                }
            }
        }

        private void onSceneChange()
        {
            _view.SceneChanged = true;
        }

        /// <summary>
        /// Alpha is multiplicative within a frame, so several callers can each pass a factor and
        /// FastUpdate applies their product once; if nobody calls this during a frame, _alpha keeps
        /// its last value.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            _alphaWasSetOnThisFrame = true;
            _alphaProduct *= alpha;
        }
        public float Alpha => _alpha;

        // actually an action to call when alpha is changed. it does not ensure that alpha is actually changed and sets a new value equal to the old one as well
        public event System.Action<float> OnAlphaChanged;
        public event System.Action<LoadableGraphic> OnGraphicInitialized;

        private int _sceneIndex;
        private string _sceneName;

        private Dictionary<string, int> _indicesByNames = new Dictionary<string, int>();
        private bool _alphaWasSetOnThisFrame;
        public bool UseDeepHashVerifying;
        /// <summary>
        /// Hash of the graphic last built in deep-hash mode; deinitialize resets it to 0.
        /// </summary>
        private int _initializedGraphicHash = 0;

        public Material CustomMaterial
        {
            get => _view.CustomMaterial;
            set => _view.CustomMaterial = value;
        }

        [SerializeField]
        private bool _debugAlpha;
        [SerializeField]
        private LoadableGraphicValue _graphicHolder;

        [SerializeField]
        LoadableGraphicPlayerMainView _view;

        private void initialize(LoadableGraphic graphic)
        {
            // fill _indicesByNames
            if (graphic != null && graphic.Scenes != null)
            {
                for (int i = 0; i < graphic.Scenes.Length; i++)
                {
                    // Scene names must be unique, since Dictionary.Add throws on a repeated key.
                    _indicesByNames.Add(graphic.Scenes[i].Name, i);
                }
            }

            // The view must be built before collecting renderers, because the renderers live on
            // the scene and sequence views it instantiates.
            _view.Initialize(graphic);
            _renderers = _view.CollectAllRenderers();

             OnGraphicInitialized?.Invoke(graphic);
        }

        private void deinitialize()
        {

            _sceneName = null;
            _sceneIndex = 0;
            // With _alpha at 0, FastUpdate keeps the view disabled until a new SetAlpha arrives.
            _alpha = 0;
            _initializedGraphicHash = 0;
            _alphaProduct = 1;
            _alphaWasSetOnThisFrame = false;

            _renderers = null;
            _indicesByNames.Clear();

            _view.Deinitialize();
        }

        protected override void FastUpdate()
        {
            var gr = Graphic;

            if (gr == null) {
                return;
            }

            // Remembers whether this update applied a fresh alpha, because the rebuild below calls
            // deinitialize, which zeroes _alpha.
            var alphaApplied = _alphaWasSetOnThisFrame;

            if (_alphaWasSetOnThisFrame)
            {
                _alpha = _alphaProduct;
                _alphaWasSetOnThisFrame = false;
                _alphaProduct = 1;

                if (OnAlphaChanged != null)
                    OnAlphaChanged(_alpha);

                if (_debugAlpha)
                {
                    Debug.Log("_alpha = " + _alpha);
                }
            }

            if (UseDeepHashVerifying)
            {
                var hash = gr.GetHashCode();
                if (hash != _initializedGraphicHash)
                {
                    // Only an alpha applied during this update survives the rebuild; otherwise
                    // _alpha stays 0 and the view stays disabled until SetAlpha is called again.
                    var appliedAlpha = _alpha;
                    deinitialize();
                    initialize(gr);
                    if (alphaApplied)
                        _alpha = appliedAlpha;
                    _initializedGraphicHash = gr.GetHashCode();
                }
            }

            if (_alpha > 0)
            {
                // Example: Offset (1, 2) and Offset2 (3, 4) with UseOffset2 give a local position
                // of (1 - 3, 2 + 4) = (-2, 6); the x of Offset2 is mirrored.
                var newPlayerPos = PlayerOffset + gr.Offset;

                if (UseOffset2)
                    newPlayerPos += new Vector2(-gr.Offset2.x, gr.Offset2.y);

                _view.transform.localPosition = newPlayerPos;
                _view._Update(SceneIndex, _alpha);
            } 
            else
            {
                _view.Disable();
            }
        }

        #region ClickMask
        [SerializeField]
        private bool _debugInput;

        /// <summary>
        /// Returns true only when a click handler exists and some renderer with non-zero bounds has
        /// a pixel with alpha above zero under the ray; unlike CheckMouseOver, it does not skip
        /// renderers that are not visible.
        /// </summary>
        public bool CheckClicking(Ray ray, RaycastHit raycastHit)
        {
            if ((OnClick == null && OnRightClick == null) || _renderers == null)
                return false;

            for (int i = 0; i < _renderers.Length; i++)
            {
                if (_renderers[i].bounds.size != Vector3.zero)
                {
                    Color color;
                    if (getSpritePixelColorUnderMousePointer(_renderers[i], ray, raycastHit, out color))
                    {
                        if (color.a > 0f)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Also answers when only hover handlers are set, and skips renderers that no camera
        /// currently sees.
        /// </summary>
        public bool CheckMouseOver(Ray ray, RaycastHit raycastHit)
        {
            if ((OnClick == null && OnRightClick == null && OnOver == null && OnNotOver == null) || _renderers == null)
                return false;

            for (int i = 0; i < _renderers.Length; i++)
            {
                if (!_renderers[i].isVisible)
                {
                    continue;
                }

                if (_renderers[i].bounds.size != Vector3.zero)
                {
                    if (_debugInput && UnityEngine.Input.GetKey(KeyCode.Space))
                    {
                    }

                    Color color;
                    if (getSpritePixelColorUnderMousePointer(_renderers[i], ray, raycastHit, out color))
                    {
                        if (color.a > 0f)
                            return true;
                    }
                }
            }

            return false;
        }

        //read this: http://answers.unity3d.com/questions/341326/sprite-picking-problem.html
        private bool getSpritePixelColorUnderMousePointer(SpriteRenderer spriteRenderer, Ray ray, RaycastHit raycastHit, out Color color)
        {
            // Takes the hit point as ray origin plus direction times hit distance and maps it into
            // the renderer's local space. It converts that to texel coordinates with pixels per
            // unit, the pivot and the rect origin, rejects points outside the sprite's rect, then
            // samples the texture; color stays default whenever false is returned.
            color = default(Color);

            // Get reference to sprite
            Sprite currentSprite = spriteRenderer.sprite;
            Texture2D texture = currentSprite.texture;

            // Convert hit.point (which is a point in world space) to sprite coordinates
            Plane p = new Plane(transform.forward, transform.position);
            Vector3 localPos = spriteRenderer.worldToLocalMatrix.MultiplyPoint3x4(ray.origin + ray.direction * raycastHit.distance);

            Rect r = currentSprite.rect;
            float pixelsPerUnit = currentSprite.pixelsPerUnit;
            float pivotPixelPositionX = currentSprite.pivot.x;
            float pivotPixelPositionY = currentSprite.pivot.y;
            // Example: local x 0.5 at 100 pixels per unit, pivot x 32 and rect x 64 give texel
            // column 50 + 32 + 64 = 146.
            int texPosX = (int)((localPos.x * pixelsPerUnit) + pivotPixelPositionX + r.x);
            // For the bounds test, y is measured down from the texture top, so the sprite's rows
            // span from height - r.y - r.height up to height - r.y.
            int texPosY = (int)(texture.height - r.y - pivotPixelPositionY - (localPos.y * pixelsPerUnit));

            if (!(texPosX >= 0 && texPosX >= r.x && texPosX < Mathf.FloorToInt(r.xMax)))
                return false;

            if (!(texPosY >= 0 && texPosY >= texture.height - r.y - r.height && texPosY < Mathf.FloorToInt(texture.height - r.y)))
                return false;

            // return color
            texPosY = (int)((r.y + pivotPixelPositionY) + (localPos.y * pixelsPerUnit)); // use r.y insted of currentSprite.textureRectOffset.y
            color = texture.GetPixel(texPosX, texPosY);
            return true;
        }
        #endregion
    }
}
