/*
 * Moves a RectTransform along one axis while keeping its size, and derives screen rectangles from
 * RectTransforms and Rects. The offset setters give offsetMin and offsetMax the same value on the
 * moved axis, which would set sizeDelta to zero there. Each setter therefore reads sizeDelta first
 * and restores it with SetSizeWithCurrentAnchors afterwards.
 */
using UnityEngine;

namespace VelroLix {
    public static class RectTransformExtensions {

        /// <summary>
        /// Unlike the one-argument form, which keeps the current horizontal offsets, this overload
        /// also sets them to xMin and xMax.
        /// </summary>
        public static void SetYOffset(this RectTransform rect, float y, float xMin, float xMax) {
            var height = rect.sizeDelta.y;

            rect.offsetMin = new Vector2(xMin, y);
            rect.offsetMax = new Vector2(xMax, y);

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }

        public static void SetYOffset(this RectTransform rect, float y) {
            var height = rect.sizeDelta.y;

            rect.offsetMin = new Vector2(rect.offsetMin.x, y);
            rect.offsetMax = new Vector2(rect.offsetMax.x, y);

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
        }

        public static void SetXOffset(this RectTransform rect, float x) {
            var width = rect.sizeDelta.x;

            rect.offsetMin = new Vector2(x, rect.offsetMin.y);
            rect.offsetMax = new Vector2(x, rect.offsetMax.y);

            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        }

        /// <summary>
        /// Flips the y axis against Screen.height: the new yMin is Screen.height minus the old
        /// yMax. The height is then restored, because setting yMin alone changes it. For example,
        /// with Screen.height 100, y 10 and height 20, the rect becomes y 70 with height 20.
        /// </summary>
        public static Rect ToEditorRect(this Rect rect) {
            var h = rect.height;
            rect.yMin = Screen.height - rect.yMax;
            rect.height = h;
            return rect;
        }

        /// <summary>
        /// Uses the world corners directly as pixel positions, with no camera projection, and flips
        /// y against Screen.height. Camera.main only decides whether an empty Rect is returned.
        /// </summary>
        public static Rect GetScreenRect2(this RectTransform rectTransform) {
            if (!Camera.main)
                return new Rect();
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);

            Bounds bounds = new Bounds(corners[0], Vector3.zero);
            for (var i = 1; i < 4; i++) {
                bounds.Encapsulate(corners[i]);
            }

            return new Rect(new Vector2(bounds.min.x, Screen.height - bounds.min.y - bounds.size.y), bounds.size);
        }

        public static Rect GetScreenRect(this RectTransform rectTransform) {
            if (!Camera.main)
                return new Rect();
            var corners = new Vector3[4];
            rectTransform.GetWorldCorners(corners);

            var bounds = new Bounds(corners[0], Vector3.zero);
            for (int i = 1; i < 4; i++) {
                bounds.Encapsulate(corners[i]);
            }

            // Only the lowest corner is projected through Camera.main. The size comes from
            // rectTransform.rect in local units and is not projected, and y is not flipped.
            var position = (Vector2)Camera.main.WorldToScreenPoint(bounds.min);
            var rect = rectTransform.rect;

            return new Rect(position, rect.size);
        }
    }
}
