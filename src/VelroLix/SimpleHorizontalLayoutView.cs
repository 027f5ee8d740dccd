/*
 * Lays child RectTransforms out in a horizontal row while keeping the gaps they had when first
 * measured. CheckInitialState must run before SetEverythingOnPlace. It records, once, the gap
 * between each element and its predecessor, plus the initial total width and the first element's
 * left offset. SetEverythingOnPlace then places every element after the first at its predecessor's
 * left offset plus width plus the recorded gap, and returns the new total width with the view's
 * current height. SimpleHorizontalLayoutViewCustomLayoutElement changes which element counts as
 * the predecessor.
 */
using System.Linq;
using UnityEngine;

namespace VelroLix
{
    public class SimpleHorizontalLayoutView : MonoBehaviour
    {
        [SerializeField]
        private RectTransform _selfRectTransform;
        private RectTransform[] _children;
        private float[] _initialOffsets;
        private float _initialWidth;
        private float _initialOffsetMinX;
        
        public void CheckInitialState()
        {
            if (_children == null)
            {
                // GetComponentsInChildren returns all active descendant RectTransforms in
                // hierarchy order, not just direct children, and the view's own transform is
                // removed. At least one element is needed; otherwise the offsets array gets a
                // negative length and the allocation throws.
                _children = GetComponentsInChildren<RectTransform>().Except(new RectTransform[] {_selfRectTransform}).ToArray();
                _initialOffsets = new float[_children.Length - 1];

                _initialWidth = _children[0].rect.width;
                _initialOffsetMinX = _children[0].offsetMin.x;

                for (int j = 0; j < _children.Length - 1; j++)
                {
                    var obj = _children[j];
                    var customComponent = obj.GetComponent<SimpleHorizontalLayoutViewCustomLayoutElement>();

                    if (customComponent != null)
                    {
                        int i = 0;
                        while (customComponent.IgnoreWidth)
                        {
                            var ind = j - (++i);
                            if (ind < 0)
                            {
                                obj = _children[j];
                                break;
                            }

                            obj = _children[ind];
                            customComponent = obj.GetComponent<SimpleHorizontalLayoutViewCustomLayoutElement>();

                            if (customComponent == null)
                            {
                                break;
                            }

                        }
                    }
                    

                    var anotherObj = _children[j + 1];
                    var anotherCustomComponent = anotherObj.GetComponent<SimpleHorizontalLayoutViewCustomLayoutElement>();
                    if (anotherCustomComponent != null)
                    {
                        // PlaceAfter on the next element overrides the predecessor found above.
                        if (anotherCustomComponent.PlaceAfter != null)
                        {
                            obj = anotherCustomComponent.PlaceAfter;
                        }
                    }
                    
                    // Gap between the predecessor's right edge and the next element's left offset.
                    // Example: a predecessor at offsetMin.x 10 with width 100 and a next element
                    // at 130 with width 50 give a gap of 20, and _initialWidth grows from 100 to
                    // 170.
                    _initialOffsets[j] = anotherObj.offsetMin.x - obj.offsetMin.x - obj.rect.width;

                    _initialWidth += _initialOffsets[j] + anotherObj.rect.width;

                }
            }
        }


        public Vector2 SetEverythingOnPlace()
        {
            // Total width from the current element widths and the recorded gaps, computed the same
            // way as _initialWidth.
            var width = _children[0].rect.width;
            for (int i = 0; i < _initialOffsets.Length; i++)
                width += _initialOffsets[i] + _children[i + 1].rect.width;

            // The first element's left offset shrinks as the content grows: an initial offset of
            // 10, initial width 170 and current width 340 give 5.
            setRealSize(_children[0], _initialOffsetMinX * (_initialWidth/width));

            for (int j = 0; j < _initialOffsets.Length; j++)
            {
                var offset = _initialOffsets[j];

                var obj = _children[j];
                var customComponent = obj.GetComponent<SimpleHorizontalLayoutViewCustomLayoutElement>();

                if (customComponent != null)
                {
                    int i = 0;
                    while (customComponent.IgnoreWidth)
                    {
                        var ind = j - (++i);
                        if (ind < 0)
                        {
                            obj = _children[j];
                            offset = _initialOffsets[j];
                            break;
                        }

                        obj = _children[ind];
                        offset = _initialOffsets[j];
                        customComponent = obj.GetComponent<SimpleHorizontalLayoutViewCustomLayoutElement>();

                        if (customComponent == null)
                        {
                            break;
                        }

                    }
                }

                var anotherObj = _children[j + 1];

                var anotherCustomComponent = anotherObj.GetComponent<SimpleHorizontalLayoutViewCustomLayoutElement>();
                if (anotherCustomComponent != null)
                {
                    if (anotherCustomComponent.PlaceAfter != null)
                    {
                        obj = anotherCustomComponent.PlaceAfter;
                    }
                }

                // Elements are placed in list order, so a predecessor earlier in the list already
                // has its new position when it is used here.
                setRealSize(anotherObj, obj.offsetMin.x + obj.rect.width + offset);
            }

            // The caller receives the width; this method does not resize the view itself.
            return new Vector2(width, _selfRectTransform.sizeDelta.y);
        }

        /// <summary>
        /// Writes both horizontal offsets to offsetMinX, which collapses the width, then restores
        /// the saved sizeDelta.x so the element keeps its width and only its horizontal placement
        /// changes.
        /// </summary>
        internal static void setRealSize(RectTransform rectTransform, float offsetMinX)
        {
            var sizeDelta = rectTransform.sizeDelta.x;
            rectTransform.offsetMin = new Vector2(offsetMinX, rectTransform.offsetMin.y);
            rectTransform.offsetMax = new Vector2(offsetMinX, rectTransform.offsetMax.y);

            rectTransform.sizeDelta = new Vector2(sizeDelta, rectTransform.sizeDelta.y);
        }
    }
}
