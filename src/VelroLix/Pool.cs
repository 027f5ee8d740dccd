/*
 * A ScriptableObject pool that pre-instantiates GameObject prototypes under one persistent root
 * and hands instances out and back, keyed by prototype. Initialize schedules a micro-coroutine
 * that builds the root, fills _pools from the serialized list or the list set by AddThings, and
 * then raises IsInitialized. GetNewInstanceOf takes an available instance and ReturnInstanceToPool
 * parks instances again, each notifying every IPoolObject in the instance's hierarchy. Type
 * decides what a missing or exhausted pool does: Bitch throws, Lamb grows by one instance.
 * Destroying the root clears all pools and resets IsInitialized.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

namespace VelroLix
{
    /// <summary>
    /// Пулы являются базовыми элементами движка - что бы ты ни делал, при высокочастотном порождении объектов этого типа - пул будет спасителем производительности
    /// </summary>
    [CreateAssetMenu(fileName = "GameObjectPool", menuName = "ElteDex/Pools/GameObjectPool", order = 0)]
    public class GameObjectPool : ScriptableObject, IPool<GameObject>
    {
        [SerializeField]
        private PoolType Type;

        [SerializeField]
        private GameObjectPoolStruct[] _assetsInPool;
        
        [MutableState] private GameObject _root;
        /// <summary>
        /// Maps each prototype to its capacity, meaning the instances created for it, and to the
        /// instances currently available; handed-out instances are not in the list.
        /// </summary>
        private Dictionary<GameObject, (int size, List<GameObject> pool)> _pools = new Dictionary<GameObject, (int, List<GameObject>)>();
        
        private List<PoolStruct<GameObject>> _allThingsInPool;
        /// <summary>
        /// Only takes effect if called before the initialize coroutine reads the list; each call
        /// rebuilds it from _assetsInPool plus newThings, so things from an earlier call are
        /// dropped.
        /// </summary>
        public void AddThings(PoolStruct<GameObject>[] newThings)
        {
            _allThingsInPool = new List<PoolStruct<GameObject>>();
            _allThingsInPool.AddRange(_assetsInPool);
            _allThingsInPool.AddRange(newThings);
        }

        public IObservable<bool> IsInitialized { get; } = new ReactiveProperty<bool>();
        public void Initialize(Action callback = null)
        {
            MainThreadDispatcher.StartUpdateMicroCoroutine(initialize(callback));
        }

        private IEnumerator initialize(Action callback = null)
        {
            // Skips one step, so the pool is built on a later frame rather than inside Initialize.
            yield return null;
            _root = new GameObject("GameObjectPool");
            // UniRx completes this observation when the root is destroyed; the completion handler
            // runs deinitialize, the only caller of that method.
            _root.gameObject.ObserveEveryValueChanged(g => g.gameObject).Subscribe(g => { }, () => deinitialize());
            DontDestroyOnLoad(_root);
            IEnumerable<PoolStruct<GameObject>> allThings = _allThingsInPool != null ? (IEnumerable<PoolStruct<GameObject>>)_allThingsInPool : _assetsInPool;

            foreach (var thing in allThings)
            {
                // Entries flagged IsDebug are not instantiated outside debug builds.
                if(thing.IsDebug && !Debug.isDebugBuild)
                    continue;

                // A prototype listed twice makes Dictionary.Add throw inside the coroutine.
                addPool(thing.Prototype, thing.Times);
            }

            // The callback runs before IsInitialized turns true, so its subscribers see every pool
            // already filled.
            callback?.Invoke();

            (IsInitialized as ReactiveProperty<bool>).Value = true;
        }

        private void addPool(GameObject prototype, int times)
        {
            var list = new List<GameObject>();
            for (int i = 0; i < times; i++)
                addInstanceToPool(prototype, list);

            _pools.Add(prototype, (times, list));
        }

        private void addInstanceToPool(GameObject prototype, List<GameObject> pool)
        {
            GameObject instance = Instantiate(prototype, _root.transform);
            processEnteringPool(instance);
            pool.Add(instance);
        }

        /// <summary>
        /// Shared by creation and return: notifies every IPoolObject in the hierarchy, then
        /// reparents the instance under the root.
        /// </summary>
        private void processEnteringPool(GameObject instance)
        {
            var poolObjects = instance.GetComponentsInChildren<IPoolObject>();
            for (int i = 0; i < poolObjects.Length; i++)
                poolObjects[i].OnBeforeReturnToPool();
            instance.transform.SetParent(_root.transform);
            // Sets a world position 10000 units along the negative of the main camera's forward
            // direction from the origin; this needs Camera.main to be non-null.
            instance.transform.position = Camera.main.transform.forward * -10000;
        }

        private void deinitialize()
        {
            foreach (var entry in _pools)
            {
                foreach (var instance in entry.Value.pool)
                    Destroy(instance);
            }
            _pools.Clear();

            _root = null;
            (IsInitialized as ReactiveProperty<bool>).Value = false;
        }

        public GameObject GetNewInstanceOf(GameObject prototype)
        {
            // Unknown prototype: Bitch throws, Lamb creates a one-instance pool so the lookup
            // below succeeds.
            if (_pools.ContainsKey(prototype) == false)
            {
                switch (Type)
                {
                    case PoolType.Bitch:
                        throw new ApplicationException("There's no such a pool with instances of " + prototype.name + "!");
                    case PoolType.Lamb:
                        addPool(prototype, 1);
                        break;
                        
                }
            }

            var pool = _pools[prototype];

            // Exhausted pool: Lamb adds one instance and stores a larger capacity, e.g. size 2
            // with both handed out becomes size 3; the local tuple keeps the old size but shares
            // the same list.
            if (pool.pool.Count == 0)
            {
                switch (Type)
                {
                    case PoolType.Bitch:
                        throw new ApplicationException("Pool of items " + prototype.name + " is Empty! Consider incresing pool size (currently " + pool.size + ")");
                    case PoolType.Lamb:
                        addInstanceToPool(prototype, pool.pool);
                        _pools[prototype] = (pool.size + 1, pool.pool);
                        break; 
                }
            }

            // Takes the instance at the front of the list; RemoveAt(0) shifts the rest down.
            GameObject result = pool.pool[0];
            pool.pool.RemoveAt(0);

            // On every checkout, each IPoolObject first gets OnAfterCreatedInPool, then all get
            // OnBeforeExitPool in a second pass.
            var poolObjects = result.GetComponentsInChildren<IPoolObject>();
            
            for (int i = 0; i < poolObjects.Length; i++)
            {
                poolObjects[i].OnAfterCreatedInPool();
            }

            for (int i = 0; i < poolObjects.Length; i++)
            {
                poolObjects[i].OnBeforeExitPool();
            }

            return result;
        }
        
        /// <summary>
        /// Yields null when the hierarchy has no T2 component, yet the instance has still left the
        /// pool.
        /// </summary>
        public T2 GetNewInstanceOf<T2>(GameObject prototype) => GetNewInstanceOf(prototype).GetComponentInChildren<T2>();

        public void ReturnInstanceToPool(GameObject prototype, params GameObject[] instances)
        {
            // Null or empty instances is a no-op, even for an unknown prototype.
            if (instances == null || instances.Length == 0)
                return;
            
            if (_pools.ContainsKey(prototype) == false)
                throw new ApplicationException("There's no such a pool with instances of " + prototype.name + "!");

            var pool = _pools[prototype];

            for (int i = 0; i < instances.Length; i++)
            {
                // Checked per instance: with size 3 and 2 stored, returning two stores the first
                // and then throws. For Lamb the check is skipped, so the list can exceed size.
                if (pool.size <= pool.pool.Count && Type == PoolType.Bitch)
                    throw new ApplicationException(
                        "Pool of items " + prototype.name + " is full! Consider incresing pool size (currently " +
                        pool.size + ")");

                processEnteringPool(instances[i]);
                pool.pool.Add(instances[i]);
            }
        }
    }

    /// <summary>
    /// Configuration entry: Times is how many instances addPool creates up front for Prototype.
    /// </summary>
    public class PoolStruct<T>
    {
        public T Prototype;
        public int Times;
        [Tooltip("Если эта штука нужна только для дебага, пул не станет ее инстанцировать в недебажной версии")]
        public bool IsDebug;
    }

    [Serializable]
    public class GameObjectPoolStruct : PoolStruct<GameObject>
    {
    
    }

    /// <summary>
    /// Non-generic container types over the pool interfaces; PoolsInitializer holds
    /// PoolBaseContainer entries.
    /// </summary>
    [Serializable]
    public class PoolBaseContainer : IUnifiedContainer<IPoolBase>
    {
    }
    
    [Serializable]
    public class PoolContainer<T> : IUnifiedContainer<IPool<T>>
    {
    }
    
    [Serializable]
    public class GameObjectPoolContainer : PoolContainer<GameObject>
    {
    }
}
