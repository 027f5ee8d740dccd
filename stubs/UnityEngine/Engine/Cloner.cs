// Stand-in engine internals: Object.Instantiate clones a hierarchy with its components' serialized fields,
// pointing references inside the original at the clones, then wakes the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine.Engine
{
    internal static class Cloner
    {
        private static readonly HashSet<string> engineAssemblies = new HashSet<string> { "UnityEngine", "TextMeshPro", "DOTween", "UniRx" };

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so) return CloneScriptableObject(so);
            if (original is Material material) return new Material(material) { name = material.name + "(Clone)" };
            var sourceRoot = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var cloneRoot = CreateShells(sourceRoot.transform, map);
            foreach (var pair in map.ToList())
                if (pair.Key is Component source && !(source is Transform)) CopyFields(source, pair.Value, source.GetType(), map);
            cloneRoot.name = sourceRoot.name + "(Clone)";
            var before = Lifecycle.ActiveStates(cloneRoot);
            if (parent != null) cloneRoot.transform.SetParent(parent, worldPositionStays);
            foreach (var (go, _) in before)
                if (go.activeInHierarchy)
                    foreach (var c in go.components.ToList()) { if (go.activeInHierarchy) Lifecycle.Wake(c); }
            return original is GameObject ? cloneRoot : (Object)map[original];
        }

        private static ScriptableObject CloneScriptableObject(ScriptableObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            return ScriptableObject.CreateInstance(original.GetType(), clone =>
            {
                map[original] = clone;
                CopyFields(original, clone, original.GetType(), map);
                clone.name = original.name + "(Clone)";
            });
        }

        private static GameObject CreateShells(Transform source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, source.GetType());
            go.SetActive(false);
            map[source.gameObject] = go;
            map[source] = go.transform;
            go.transform.CopyValuesFrom(source);
            go.tag = source.gameObject.tag;
            go.layer = source.gameObject.layer;
            foreach (var component in source.gameObject.components.Skip(1).Where(c => !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                go.AttachComponent(clone);
                if (component is Behaviour b) ((Behaviour)clone).enabled = b.enabled;
                map[component] = clone;
            }
            foreach (var child in source.children)
            {
                var childClone = CreateShells(child, map);
                childClone.transform.SetParent(go.transform, false);
            }
            if (source.gameObject.activeSelf)
            {
                // Reactivate without waking: the clone wakes once it is placed and filled.
                typeof(GameObject).GetField("active", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(go, true);
            }
            return go;
        }

        private static bool IsEngineType(Type t) => engineAssemblies.Contains(t.Assembly.GetName().Name);

        private static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                 && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.IsNotSerialized || field.IsInitOnly) continue;
                    // Every field declared by a type from an assembly named in engineAssemblies
                    // counts as serialized here, private or not, while Unity serializes a
                    // non-public field only when it has SerializeField or SerializeReference.
                    var serialized = IsEngineType(t) || field.IsPublic || field.IsDefined(typeof(SerializeField)) || field.IsDefined(typeof(SerializeReference));
                    if (!serialized) continue;
                    field.SetValue(target, CloneValue(field.GetValue(source), map));
                }
            }
        }

        private static object CloneValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                // Delegates are copied and pointed at the clones here, while Unity does not copy a
                // plain delegate field when it instantiates.
                case Delegate d: return Retarget(d, map);
            }
            var type = value.GetType();
            if (type.IsValueType && !IsEngineType(type) && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum)
            {
                // A serializable struct of the project's: its references are pointed at the clones too.
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, type, map);
                return copy;
            }
            if (type.IsPrimitive || type.IsEnum || type.IsValueType) return value;
            if (map.TryGetValue(value, out var done)) return done;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = copy;
                for (var i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                map[value] = copy;
                foreach (var item in list) copy.Add(CloneValue(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), true) || IsEngineType(type))
            {
                var copy = RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, type, map);
                return copy;
            }
            // A reference to a class without the Serializable attribute is shared with the
            // original here, while Unity does not copy such a field into the clone.
            return value;
        }

        private static Delegate Retarget(Delegate d, Dictionary<object, object> map)
        {
            var parts = d.GetInvocationList();
            if (parts.Length > 1) return Delegate.Combine(parts.Select(p => Retarget(p, map)).ToArray());
            if (d.Target is Object o && map.TryGetValue(o, out var clone))
                return Delegate.CreateDelegate(d.GetType(), clone, d.Method);
            return d;
        }
    }
}
