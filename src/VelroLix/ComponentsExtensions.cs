/*
 * Shortcuts that fetch the RectTransform on the object of a component or game object through
 * GetComponent.
 */
using UnityEngine;

namespace VelroLix
{
    public static class ComponentsExtensions
    {
        public static RectTransform Rect(this Component c) => c.GetComponent<RectTransform>();
        public static RectTransform Rect(this GameObject c) => c.GetComponent<RectTransform>();
    }
}
