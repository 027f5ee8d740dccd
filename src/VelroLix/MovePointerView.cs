/*
 * Pointer marker component: Location tells the pointer systems which gizmo grid to use, the flag
 * is held at identity rotation each frame, and SetColor tints the waves' shared material.
 */
using UnityEngine;

namespace VelroLix
{
    public class MovePointerView : FastUpdatableMonoBehaviour
    {
        public GizmoLocation Location;
        [SerializeField] private Transform _flagTransform;
        [SerializeField] private MeshRenderer _wavesRenderer;
        [SerializeField] private BoolReactiveStatefulValue _isEditor;

        private Material _wavesMaterialCache;

        private void Start()
        {
            if (_wavesRenderer != null)
                _wavesMaterialCache = _wavesRenderer.sharedMaterial;
        }

        protected override void FastUpdate()
        {
            _flagTransform.rotation = Quaternion.identity;
        }

        public void SetColor(Color color)
        {
            _wavesMaterialCache.color = color;
        }
    }
}
