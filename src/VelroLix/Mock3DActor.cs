/*
 * Drives a 3D character view from movement and alpha values set by callers. Act stores a direction
 * and magnitude, and each FastUpdate passes their product, scaled by _walkingSpeed, to the
 * third-person character controller. SetAlpha only stores the value; FastUpdate applies it by
 * swapping renderer materials for per-renderer copies whose _BaseColor alpha is set, and swaps the
 * shared materials back at full alpha. The pool hooks enable and activate the object when it
 * leaves the pool and deactivate it when it returns. Size scales the view root uniformly.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

namespace VelroLix {
    public class Mock3DActor : FastUpdatableActorViewBase, IPoolObject {
        [SerializeField]
        private GameObject _viewRoot;
        [SerializeField]
        private ThirdPersonCharacter _characterController;
        [SerializeField]
        private Transform _offset;
        [SerializeField]
        private Transform _characterModelRoot;
        [SerializeField]
        private Renderer[] _renderers;
        [SerializeField]
        private float _walkingSpeed = 0.25f;
        [SerializeField]
        private float _rotatingSpeed = 0.25f;

        /// <summary>
        /// Both arrays are null together while opaque, and index r in each matches _renderers[r].
        /// </summary>
        private Material[] _originalMaterialsCache, _changedMaterialsCache;

        private Vector3 _direction;
        private float _magnitude;
        /// <summary>
        /// _alpha starts at 0, so until SetAlpha(1) is called the first update makes material
        /// copies.
        /// </summary>
        private float _alpha;
        public override float Alpha => _alpha;
        public override void SetAlpha(float alpha) => _alpha = alpha;
        public override float DefaultAlpha { get; set; }
        private float _size;
        public override float Size {
            get => _size;
            set {
                // Equal values are skipped, so setting the initial 0 leaves the root's scale
                // untouched.
                if(_size != value) {
                    _viewRoot.transform.localScale = Vector3.one * value;
                    _size = value;
                }
            }
        }

        /// <summary>
        /// Kept until the next call, so FastUpdate keeps applying the same motion every frame.
        /// </summary>
        public override void Act(Vector3 direction, float magnitude) {
            _direction = direction;
            _magnitude = magnitude;
        }

        public override void OnBeforeExitPool() {
            base.OnBeforeExitPool();
            enabled = true;
            gameObject.SetActive(true);
        }

        public override void OnBeforeReturnToPool() {
            base.OnBeforeReturnToPool();
            gameObject.SetActive(false);
            enabled = false;
        }

        protected override void FastUpdate() {
            base.FastUpdate();
            // Runs every frame, so a zero magnitude still calls Move, with a zero vector.
            _characterController.Move(_direction * _magnitude * _walkingSpeed, false, false);
            if(_magnitude != 0) {
                // Counters the model root's drift so the model stays centred on the actor's
                // position.
                _offset.localPosition = _characterModelRoot.localPosition * -1f;
            }

            // At full alpha the shared materials are restored and the copies destroyed. Without
            // this, instanced materials would leak.
            if(_alpha == 1f && _originalMaterialsCache != null) {
                for(int r = 0; r < _renderers.Length; r++)
                    _renderers[r].material = _originalMaterialsCache[r];
                _originalMaterialsCache = null;
                for(int m = 0; m < _changedMaterialsCache.Length; m++)
                    Object.Destroy(_changedMaterialsCache[m]);
                _changedMaterialsCache = null;
            } else if(_alpha < 1f) {
                // Caching the sharedMaterial before reading .material matters, because reading
                // .material makes a per-renderer copy.
                if(_originalMaterialsCache == null) {
                    _originalMaterialsCache = new Material[_renderers.Length];
                    _changedMaterialsCache = new Material[_renderers.Length];
                    for(int r = 0; r < _renderers.Length; r++) {
                        _originalMaterialsCache[r] = _renderers[r].sharedMaterial;
                        _changedMaterialsCache[r] = _renderers[r].material;
                    }
                }
                // For alpha 0.5 each copy gets colour (1, 1, 1, 0.5), so RGB is always reset to
                // white.
                for(int m = 0; m < _changedMaterialsCache.Length; m++)
                    _changedMaterialsCache[m].SetColor("_BaseColor", new Color(1f, 1f, 1f, _alpha));
            }
        }
    }
}
