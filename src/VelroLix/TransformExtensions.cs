/*
 * Resets transforms to local defaults, reparents objects and instantiates prefabs under a parent.
 * The GameObject and Component overloads only fetch the transform and pass it on. The real work
 * therefore lives in SetLocalDefaults(Transform), the last PutUnder, and the
 * GameObject-to-Component InstantiateUnder.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VelroLix {
    public static class TransformExtensions {
        /// <summary>
        /// The flags can be combined: All is Position | Rotation | Scale, and None resets nothing.
        /// </summary>
        [Flags]
        public enum TransformProp : byte { None = 0x0, Position = 0x1, Rotation = 0x2, Scale = 0x4, All = 0x7 };

        public static void SetLocalDefaults(this GameObject go, TransformProp props = TransformProp.All) {
            SetLocalDefaults(go.transform, props);
        }
        public static void SetLocalDefaults(this Component c, TransformProp props = TransformProp.All) {
            SetLocalDefaults(c.transform, props);
        }
        /// <summary>
        /// Each flag is tested on its own. So Position | Scale zeroes the position and sets scale
        /// to one, but leaves rotation as it is.
        /// </summary>
        public static void SetLocalDefaults(this Transform t, TransformProp props = TransformProp.All) {
            if ((props & TransformProp.Position) != 0) t.localPosition = Vector3.zero;
            if ((props & TransformProp.Rotation) != 0) t.localRotation = Quaternion.identity;
            if ((props & TransformProp.Scale) != 0) t.localScale = Vector3.one;
        }

        public static T InstantiateUnder<T>(this GameObject prefab, GameObject parent, bool andDefaultLocals = true) {
            return InstantiateUnder<T>(prefab, parent.transform, andDefaultLocals);
        }
        public static T InstantiateUnder<T>(this Component prefab, GameObject parent, bool andDefaultLocals = true) {
            return InstantiateUnder<T>(prefab.gameObject, parent.transform, andDefaultLocals);
        }
        public static T InstantiateUnder<T>(this Component prefab, Component parent, bool andDefaultLocals = true) {
            return InstantiateUnder<T>(prefab.gameObject, parent.transform, andDefaultLocals);
        }
        /// <summary>
        /// Clones the prefab, parents the clone, activates it, and returns the first T on the clone
        /// or its children, or the default if there is none. Activating before the search matters
        /// because GetComponentInChildren skips inactive objects by default. Parenting first means
        /// that when the prefab is inactive, its scripts are enabled only after the clone is
        /// already under its parent.
        /// </summary>
        public static T InstantiateUnder<T>(this GameObject prefab, Component parent, bool andDefaultLocals = true) {
            var go = GameObject.Instantiate(prefab);
            PutUnder(go, parent, andDefaultLocals);
            go.SetActive(true);
            return go.GetComponentInChildren<T>();
        }

        public static void PutUnder(this GameObject child, GameObject parent, bool andDefaultLocals = true) {
            PutUnder(child.transform, parent.transform, andDefaultLocals);
        }
        public static void PutUnder(this GameObject child, Component parent, bool andDefaultLocals = true) {
            PutUnder(child.transform, parent.transform, andDefaultLocals);
        }
        public static void PutUnder(this Component child, GameObject parent, bool andDefaultLocals = true) {
            PutUnder(child.transform, parent.transform, andDefaultLocals);
        }
        /// <summary>
        /// SetParent keeps the world position, rotation and scale by default. With
        /// andSetLocalDefaults, the local values are then reset, so the child sits at the parent's
        /// origin with identity rotation and unit scale.
        /// </summary>
        public static void PutUnder(this Component child, Component parent, bool andSetLocalDefaults = true) {

            var trfm = child.transform;
            trfm.SetParent(parent.transform);
            if (andSetLocalDefaults)
                SetLocalDefaults(trfm);
        }
    }
}
