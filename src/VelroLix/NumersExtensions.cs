/*
 * Extension shortcuts for Mathf float rounding, plus a Rect-to-RectInt conversion.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelroLix {
    public static class NumersExtensions {
        public static int RoudToInt(this float value) {
            return Mathf.RoundToInt(value);
        }
        public static int FloorToInt(this float value) {
            return Mathf.FloorToInt(value);
        }
        public static int CeilToInt(this float value) {
            return Mathf.CeilToInt(value);
        }
        /// <summary>
        /// Position and size are rounded separately. So x 0.4 with width 0.4 gives x 0 and width 0,
        /// although xMax 0.8 would round to 1.
        /// </summary>
        public static RectInt ToRectInt(this Rect value) {
            return new RectInt(value.xMin.RoudToInt(), value.yMin.RoudToInt(), value.width.RoudToInt(), value.height.RoudToInt());
        }
    }
}
