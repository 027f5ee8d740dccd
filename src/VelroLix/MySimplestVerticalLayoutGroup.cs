/*
 * Each frame, stacks the listed rects top to bottom in array order and sizes this rect to their
 * summed heights. For heights 30 and 50, the second is shifted down 30 and the parent becomes 80
 * tall.
 */
using UnityEngine;

namespace VelroLix
{
    public class MySimplestVerticalLayoutGroup : MonoBehaviour
    {
        [SerializeField]
        private RectTransform[] _rectTransforms;
        private RectTransform _parent;

        private void Start()
        {
            if(_parent == null)
                _parent = GetComponent<RectTransform>();
        }

        private void Update()
        {
            float height = 0;

            for(int i = 0; i < _rectTransforms.Length; i ++ )
            {
                RectTransform tr = _rectTransforms[i];

                Vector2 sizeDelta = tr.sizeDelta;

                // Saving sizeDelta and reassigning it after moving both offsets shifts the rect by
                // the running height without changing its size.
                tr.offsetMax = new Vector2(tr.offsetMax.x, -height);
                tr.offsetMin = new Vector2(tr.offsetMin.x, -height);
                tr.sizeDelta = sizeDelta;

                height += sizeDelta.y;
            }

            _parent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
