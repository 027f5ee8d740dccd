/*
 * Adds scene-defined pool entries to a shared GameObject pool held by interface, then starts that
 * pool and passes the finish callback on to it. Deinitialize and Responsibility do no work except
 * invoke their callback.
 */
using System;
using UnityEngine;

namespace VelroLix
{
    public class GameObjectPoolInitializer : MonoBehaviour, ISingleResponsibilityService
    {
        [SerializeField]
        private GameObjectPoolContainer _gameObjectPool;

        [SerializeField]
        private GameObjectPoolStruct[] _sceneThingsInPool;

        public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
        {
            onFinishCallback?.Invoke();
        }

        public void Initialize(Action onFinishCallback = null, params object[] arguments)
        {
            // Adds the scene entries before the pool starts, so they are instantiated together
            // with the asset entries.
            _gameObjectPool.Interface.AddThings(_sceneThingsInPool);
            // The callback is handed on rather than invoked here, so it fires when the pool
            // finishes its own setup.
            _gameObjectPool.Interface.Initialize(onFinishCallback);
        }

        public void Responsibility(Action onFinishCallback = null, params object[] arguments)
        {
            onFinishCallback?.Invoke();
        }
    }
}
