/*
 * Each frame, sets this rect's height to reach the bottom of its last child, assuming that child
 * hangs down from the top. It becomes zero when there are no children or the last child is
 * inactive, even if earlier ones are active.
 */
using UnityEngine;

namespace VelroLix
{
    public class OwnHeightUpdater : MonoBehaviour
    {
        private RectTransform _ownRect;

        private void Start()
        {
            _ownRect = GetComponent<RectTransform>();
        }

        void Update()
        {
            float height = 0;
            
            if(transform.childCount > 0)
            {
                Transform child = transform.GetChild(transform.childCount - 1);

                if(child.gameObject.activeSelf)
                {
                    RectTransform childRect = child.GetComponent<RectTransform>();

                    // With offsetMax.y at -120 and height 40, the result is 160.
                    height = childRect.offsetMax.y * -1 + childRect.sizeDelta.y;
                }
            }

            _ownRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }
    }
}
