/*
 * Each fast update copies one RectTransform's width, rounded up, into a layout element's min and
 * preferred width. For example, 120.2 becomes 121.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    public class LayoutElementSizeApplier : FastUpdatableMonoBehaviour
    {
        [SerializeField] private RectTransform _sizeToApply;
        [SerializeField] private UnityEngine.UI.LayoutElement _layoutElement;

        protected override void FastUpdate()
        {
            _layoutElement.minWidth = Mathf.CeilToInt(_sizeToApply.rect.width);
            _layoutElement.preferredWidth = Mathf.CeilToInt(_sizeToApply.rect.width);
        }
    }
}
