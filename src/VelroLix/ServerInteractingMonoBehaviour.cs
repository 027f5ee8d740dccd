/*
 * Base class that tells derived behaviours when both the HTTP server and the object pool report
 * that they are initialized. Start subscribes to each IsInitialized stream, and every emitted
 * value updates its flag. checkIfServerInteractionsAvailable then sets _serverInteractionIsAllowed
 * and calls one of the two virtual hooks. OnDestroy disposes both subscriptions.
 */
using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public abstract class ServicesInitializerByServerReadyMonoBeh : MonoBehaviour
    {
        [SerializeField]
        protected HttpServer _httpServer;
        [SerializeField]
        protected StringValue _httpHost;
        [SerializeField]
        private GameObjectPool _pool;

        private bool _poolIsInitialized;
        private bool _httpServerIsInitialized;

        private IDisposable _httpServerReadyCT;
        private IDisposable _httpPoolIsReadyCT;

        protected bool _serverInteractionIsAllowed { get; private set; }

        
        /// <summary>
        /// These hooks may be called repeatedly: every emission re-runs the check, so a second true
        /// value calls the allowed hook again, and any false value calls the forbidden hook even if
        /// interaction was never allowed.
        /// </summary>
        protected virtual void serverInteractionIsAllowed() { }
        protected virtual void serverInteractionIsForbidden() { }

        protected virtual void Start()
        {
            // The null checks keep a repeated Start call from subscribing twice; derived classes
            // that override Start or OnDestroy need to call the base versions.
            if (_httpPoolIsReadyCT == null)
                _httpPoolIsReadyCT = _pool.IsInitialized.Subscribe(onPoolInitialized);

            if (_httpServerReadyCT == null)
                _httpServerReadyCT = _httpServer.IsInitialized.Subscribe(onHttpServerInitialized);

        }

        protected virtual void OnDestroy()
        {
            _httpPoolIsReadyCT?.Dispose();
            _httpPoolIsReadyCT = null;

            _httpServerReadyCT?.Dispose();
            _httpServerReadyCT = null;
        }
        
        private void onPoolInitialized(bool val)
        {
            _poolIsInitialized = val;
            checkIfServerInteractionsAvailable();
        }

        private void onHttpServerInitialized(bool val)
        {
            _httpServerIsInitialized = val;
            checkIfServerInteractionsAvailable();
        }

        private void checkIfServerInteractionsAvailable()
        {
            if (_poolIsInitialized && _httpServerIsInitialized)
            {
                _serverInteractionIsAllowed = true;
                serverInteractionIsAllowed();
            }
            else
            {
                _serverInteractionIsAllowed = false;
                serverInteractionIsForbidden();
            }
        }
    }

}
