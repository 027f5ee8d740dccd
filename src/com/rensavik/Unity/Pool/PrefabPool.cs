/*
 * Keeps a stack of idle instances for each key, where the key is a prefab or a caller's type id,
 * both held in the same dictionaries. Take pops a live idle instance, re-parents it and activates
 * it, or instantiates the prefab when none is idle, and records the key it came from. Collect uses
 * that record to reset the instance and push it back inactive under this object. A key must be
 * registered before Take, or idle[key] throws.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using UnityEngine;

namespace com.rensavik.Unity.Pool
{
    /// <summary>
    /// The pool the registry hands out as IPool: idle instances wait inactive under this object and
    /// are reused by the prefab (or type id) they were made from; components implementing
    /// IPoolResettable are reset as they come back.
    /// </summary>
    public class PrefabPool : ConvergedMonoBehaviour, IPool
    {
        private readonly Dictionary<object, Object> prefabs = new Dictionary<object, Object>();
        private readonly Dictionary<object, Stack<Object>> idle = new Dictionary<object, Stack<Object>>();
        /// <summary>
        /// Maps each instance handed out to its key; the entry is removed on collection, so
        /// collecting the same object twice destroys it the second time.
        /// </summary>
        private readonly Dictionary<Object, object> keysOfTaken = new Dictionary<Object, object>();

        public bool IsPrefabRegistered(Object prefab) => prefabs.ContainsKey(prefab);
        public void RegisterPrefab<T>(T prefab) where T : Object => Register(prefab, prefab);
        public void UnregisterPrefab<T>(T prefab) where T : Object => Unregister(prefab);
        public T TakeFromPool<T>(T prefab, Transform parent) where T : Object => (T)Take(prefab, parent);
        public void CollectUnityObjectToPool(Object objectToCollect) => Collect(objectToCollect);
        public bool IsPrefabTypeRegistered(object typeId) => prefabs.ContainsKey(typeId);
        public void RegisterPrefabType(object typeId, GameObject prefab) => Register(typeId, prefab);
        public void UnregisterPrefabType(object typeId) => Unregister(typeId);
        public GameObject TakeFromPool(object typeId) => (GameObject)Take(typeId, null);
        public GameObject TakeFromPool(object typeId, Transform parent) => (GameObject)Take(typeId, parent);
        public void CollectGameObjectToPool(GameObject objectToCollect) => Collect(objectToCollect);

        private void Register(object key, Object prefab)
        {
            // Dictionary.Add throws on a key already registered, so registering the same prefab or
            // type id twice fails without touching its idle stack.
            prefabs.Add(key, prefab);
            idle.Add(key, new Stack<Object>());
        }

        private void Unregister(object key)
        {
            // Only idle instances are destroyed; one still taken keeps its entry in keysOfTaken,
            // and because idle no longer has its key, collecting it later destroys it.
            foreach (var instance in idle[key]) Destroy(GameObjectOf(instance));
            prefabs.Remove(key);
            idle.Remove(key);
        }

        private Object Take(object key, Transform parent)
        {
            var waiting = idle[key];
            while (waiting.Count > 0 && waiting.Peek() == null) waiting.Pop();
            Object instance;
            if (waiting.Count > 0)
            {
                instance = waiting.Pop();
                GameObjectOf(instance).transform.SetParent(parent, false);
                GameObjectOf(instance).SetActive(true);
            }
            else
            {
                instance = Instantiate(prefabs[key], parent);
            }
            keysOfTaken[instance] = key;
            return instance;
        }

        private void Collect(Object instance)
        {
            // An object the pool did not make is destroyed instead.
            if (!keysOfTaken.Remove(instance, out var key) || !idle.ContainsKey(key))
            {
                Destroy(GameObjectOf(instance));
                return;
            }
            var go = GameObjectOf(instance);
            foreach (var resettable in go.GetComponentsInChildren<IPoolResettable>(true)) resettable.ResetByPool();
            go.SetActive(false);
            go.transform.SetParent(transform, false);
            idle[key].Push(instance);
        }

        /// <summary>
        /// A prefab registered as a component yields component instances, so their GameObject is
        /// reached through the component; any other kind of Object makes the cast throw.
        /// </summary>
        private static GameObject GameObjectOf(Object instance) => instance as GameObject ?? ((Component)instance).gameObject;
    }
}
