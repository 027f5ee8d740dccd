/*
 * Declares pooling operations keyed two ways: by the prefab object itself, generic over any Unity
 * Object, or by an arbitrary typeId registered against a GameObject prefab. Each scheme has its
 * own check, register, unregister, take and collect calls.
 */
namespace com.rensavik.Unity.Pool.Abstractions
{
    using UnityEngine;
    public interface IPool
    {
        public bool IsPrefabRegistered(Object prefab);
        public void RegisterPrefab<T>(T prefab) where T : Object;
        public void UnregisterPrefab<T>(T prefab) where T : Object;
        /// <summary>
        /// The result has the same type T as the prefab passed in.
        /// </summary>
        public T TakeFromPool<T>(T prefab, Transform parent) where T : Object;
        public void CollectUnityObjectToPool(Object objectToCollect);
        public bool IsPrefabTypeRegistered(object typeId);
        public void RegisterPrefabType(object typeId, GameObject prefab);
        public void UnregisterPrefabType(object typeId);
        public GameObject TakeFromPool(object typeId);
        public GameObject TakeFromPool(object typeId, Transform parent);
        public void CollectGameObjectToPool(GameObject objectToCollect);
    }
}
