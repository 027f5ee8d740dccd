/*
 * Each frame, sets this rect's height to the sum of the listed rects' heights; for 20 and 35 it
 * becomes 55. The target is not serialized, so Start always resolves it from this object.
 */
using UnityEngine;

namespace VelroLix
{
    public class RectTransformHeightUpdater : MonoBehaviour
    {
        [SerializeField]
        private RectTransform[] _rectTransforms;
        private RectTransform _target;

        void Start()
        {
            if(_target == null)
                _target = GetComponent<RectTransform>();
        }

        void Update()
        {
            float height = 0;

            for(int i = 0; i < _rectTransforms.Length; i ++ )
                height += _rectTransforms[i].sizeDelta.y;

            _target.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
