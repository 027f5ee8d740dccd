// Stand-in for UnityEngine.ScriptableObject: CreateInstance runs Awake and OnEnable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        internal static readonly List<ScriptableObject> All = new List<ScriptableObject>();

        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(string className) => CreateInstance(Type.GetType(className, true));
        public static ScriptableObject CreateInstance(Type type) => CreateInstance(type, null);

        /// <summary>
        /// The stand-in's way to load an asset: <paramref name="deserialize"/> sets the serialized fields
        /// before Awake and OnEnable run, as Unity's asset loading does.
        /// </summary>
        public static T CreateInstance<T>(Action<T> deserialize) where T : ScriptableObject => (T)CreateInstance(typeof(T), o => deserialize((T)o));

        internal static ScriptableObject CreateInstance(Type type, Action<ScriptableObject> deserialize)
        {
            var instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = type.Name;
            deserialize?.Invoke(instance);
            All.Add(instance);
            Engine.Lifecycle.Call(instance, "Awake");
            Engine.Lifecycle.Call(instance, "OnEnable");
            return instance;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            Engine.Lifecycle.Call(this, "OnDisable");
            Engine.Lifecycle.Call(this, "OnDestroy");
            All.Remove(this);
            destroyed = true;
        }
    }
}
