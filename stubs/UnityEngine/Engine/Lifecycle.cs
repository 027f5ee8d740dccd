// Stand-in engine internals: calls the lifecycle messages (Awake, OnEnable, Start, OnDisable, OnDestroy) as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Engine
{
    internal static class Lifecycle
    {
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int parameters = 0)
        {
            lock (methods)
            {
                if (methods.TryGetValue((type, name + parameters), out var cached)) return cached;
                MethodInfo found = null;
                for (var t = type; t != null && found == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition);
                return methods[(type, name + parameters)] = found;
            }
        }

        /// <summary>Calls a message if the object has it; an exception is logged, as Unity does.</summary>
        internal static object Call(Object target, string name)
        {
            var method = Find(target.GetType(), name);
            if (method == null) return null;
            try
            {
                var result = method.Invoke(target, null);
                // An Awake that returns IEnumerator is also started as a coroutine here, unlike
                // Unity, where Awake cannot act as a coroutine and only Start can.
                if (result is IEnumerator routine && target is MonoBehaviour mb && (name == "Start" || name == "Awake" || name == "OnEnable")) return mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void CallWith(Object target, string name, object argument)
        {
            var method = Find(target.GetType(), name, 1) ?? Find(target.GetType(), name);
            if (method == null) return;
            try { method.Invoke(target, method.GetParameters().Length == 1 ? new[] { argument } : null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Wake(Component component)
        {
            if (!(component is Behaviour b) || b.awoken || b.destroyed) return;
            b.awoken = true;
            Call(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static List<(GameObject, bool)> ActiveStates(GameObject root)
        {
            var result = new List<(GameObject, bool)>();
            void Walk(Transform t) { result.Add((t.gameObject, t.gameObject.activeInHierarchy)); foreach (var c in t.children) Walk(c); }
            Walk(root.transform);
            return result;
        }

        /// <summary>Sends OnEnable (with Awake the first time) or OnDisable to each object whose activeInHierarchy changed.</summary>
        internal static void ApplyActivation(List<(GameObject, bool)> before)
        {
            foreach (var (go, wasActive) in before)
            {
                if (go.destroyed) continue;
                var isActive = go.activeInHierarchy;
                if (isActive == wasActive) continue;
                foreach (var component in go.components.ToList())
                {
                    if (!(component is Behaviour b) || b.destroyed) continue;
                    if (!go.activeInHierarchy && isActive) break;
                    if (isActive)
                    {
                        if (!b.awoken) Wake(b);
                        else if (b.enabled) Call(b, "OnEnable");
                    }
                    else
                    {
                        if (b.awoken && b.enabled) Call(b, "OnDisable");
                        if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void DestroyComponent(Component component)
        {
            if (component.destroyed) return;
            if (component is Transform) { DestroyGameObject(component.gameObject); return; }
            if (component is Behaviour b && b.awoken)
            {
                if (b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                Call(b, "OnDestroy");
            }
            component.gameObject.components.Remove(component);
            component.destroyed = true;
        }

        internal static void DestroyGameObject(GameObject go)
        {
            if (go == null || go.destroyed) return;
            var wasActive = go.activeInHierarchy;
            foreach (var component in go.components.ToList())
            {
                if (!(component is Behaviour b) || !b.awoken || b.destroyed) continue;
                if (wasActive && b.enabled) Call(b, "OnDisable");
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
            }
            foreach (var component in go.components.ToList())
                if (component is Behaviour b && b.awoken && !b.destroyed) Call(b, "OnDestroy");
            foreach (var child in go.transform.children.ToList()) DestroyGameObject(child.gameObject);
            if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            else go.sceneData?.roots.Remove(go);
            foreach (var component in go.components) component.destroyed = true;
            go.destroyed = true;
            GameObject.All.Remove(go);
        }
    }
}
