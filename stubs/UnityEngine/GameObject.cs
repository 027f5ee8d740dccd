// Stand-in for UnityEngine.GameObject: components, activation down the hierarchy, lookups by class or interface.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal Engine.SceneData sceneData;
        [NonSerialized] internal bool dontDestroyOnLoad;
        private bool active = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            All.Add(this);
            sceneData = Engine.SceneData.ForNewObjects;
            sceneData?.roots.Add(this);
            var transformType = components.FirstOrDefault(t => typeof(Transform).IsAssignableFrom(t)) ?? typeof(Transform);
            AttachComponent((Component)Activator.CreateInstance(transformType, true));
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t))) AddComponent(type);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => !destroyed && active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool isStatic { get; set; }
        /// <summary>
        /// Any number is kept here; Unity accepts only layers 0 to 31.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is kept here; Unity throws when a tag that is not defined in the project is
        /// set, and also when FindGameObjectsWithTag is given one, while these lookups just find
        /// nothing.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public Scene scene => new Scene(transform.root.gameObject.sceneData);

        public bool CompareTag(string other) => tag == other;

        public void SetActive(bool value)
        {
            if (active == value || destroyed) return;
            var before = Engine.Lifecycle.ActiveStates(this);
            active = value;
            Engine.Lifecycle.ApplyActivation(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (componentType.IsInstanceOfType(transform)) return null;
                var old = transform;
                var replacement = (Transform)Activator.CreateInstance(componentType, true);
                replacement.gameObject = this;
                replacement.CopyHierarchyFrom(old);
                components[0] = replacement;
                old.destroyed = true;
                return replacement;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(component);
            if (activeInHierarchy) Engine.Lifecycle.Wake(component);
            return component;
        }

        internal void AttachComponent(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour mb) Engine.EngineLoop.behaviours.Add(mb);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null && !(component is Object o && !o); }
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponentsInChildren(type, includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public void GetComponentsInChildren<T>(List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>()); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var result = new List<Component>();
            Collect(this, type, includeInactive, result);
            return result.ToArray();
        }

        private static void Collect(GameObject go, Type type, bool includeInactive, List<Component> result)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            result.AddRange(go.GetComponents(type));
            foreach (var child in go.transform.children.ToList()) Collect(child.gameObject, type, includeInactive, result);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => GetComponentsInParent<T>(includeInactive).FirstOrDefault();
        public Component GetComponentInParent(Type type) => GetComponentsInParent(type, false).FirstOrDefault();
        public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
        public T[] GetComponentsInParent<T>(bool includeInactive) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInParent(Type type, bool includeInactive)
        {
            var result = new List<Component>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) result.AddRange(t.gameObject.GetComponents(type));
            return result.ToArray();
        }

        public void SendMessage(string methodName) => SendMessage(methodName, null);
        public void SendMessage(string methodName, object value)
        {
            foreach (var c in components.OfType<MonoBehaviour>().ToList()) Engine.Lifecycle.CallWith(c, methodName, value);
        }

        /// <summary>Finds an active object by name, or by a path from a root such as "Canvas/Panel".</summary>
        public static GameObject Find(string name)
        {
            var parts = name.TrimStart('/').Split('/');
            foreach (var root in All.Where(g => g && g.transform.parent == null && g.activeInHierarchy).ToList())
            {
                if (parts.Length == 1)
                {
                    var hit = FindByName(root.transform, name);
                    if (hit != null) return hit;
                }
                else if (root.name == parts[0])
                {
                    var t = root.transform.Find(string.Join("/", parts.Skip(1)));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }

        private static GameObject FindByName(Transform t, string name)
        {
            if (!t.gameObject.activeInHierarchy) return null;
            if (t.name == name) return t.gameObject;
            foreach (var c in t.children.ToList())
            {
                var hit = FindByName(c, name);
                if (hit != null) return hit;
            }
            return null;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) => All.Where(g => g && g.activeInHierarchy && g.tag == tag).ToArray();
        public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
        public static GameObject FindGameObjectWithTag(string tag) => FindWithTag(tag);

        internal override void DestroyNow() => Engine.Lifecycle.DestroyGameObject(this);
    }
}
