/*
 * Computes where two rectangles overlap; x and y are the lower corner, or in the Centric form the
 * centre. On each axis the overlap starts at the larger start edge and ends at the smaller end
 * edge. Rectangles that do not meet give a negative width or height.
 */
using UnityEngine;

namespace VelroLix {
    public static class RectExtensions {

        public static Rect GetIntersectionWith(this Rect rect1, Rect rect) {
            var (x1, x2) = minMax(rect1.x, rect.x);
            var (y1, y2) = minMax(rect1.y, rect.y);

            var (xr1, xr2) = minMax(rect1.x + rect1.width, rect.x + rect.width);
            var (yr1, yr2) = minMax(rect1.y + rect1.height, rect.y + rect.height);

            // Example: (0, 0, 10, 10) and (5, 5, 10, 10) give start 5 and end 10 on each axis, so
            // the result is (5, 5, 5, 5).
            return new Rect(x2, y2, xr1 - x2, yr1 - y2);
        }

        public static Rect GetIntersectionWithCentric(this Rect rect1, Rect rect) {
            var (x1, x2) = minMax(rect1.x - rect1.width * 0.5f, rect.x - rect.width * 0.5f);
            var (y1, y2) = minMax(rect1.y - rect1.height * 0.5f, rect.y - rect.height * 0.5f);

            var (xr1, xr2) = minMax(rect1.x + rect1.width * 0.5f, rect.x + rect.width * 0.5f);
            var (yr1, yr2) = minMax(rect1.y + rect1.height * 0.5f, rect.y + rect.height * 0.5f);

            var w = xr1 - x2;
            var h = yr1 - y2;

            // Example with centres (0, 0) and (5, 5), both size 10. The x edges are -5..5 and
            // 0..10, so the overlap is 0..5. That makes w 5 and the returned centre (2.5, 2.5).
            return new Rect(x2 + w * 0.5f, y2 + h * 0.5f, w, h);
        }

        /// <summary>
        /// Returns the two values in ascending order.
        /// </summary>
        static (float, float) minMax(float value1, float value2) {
            if (value1 > value2)
                return (value2, value1);
            else
                return (value1, value2);
        }
    }
}
