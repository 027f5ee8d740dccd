/*
 * Runs the handshake step after connecting. Initialize subscribes once to handshake results.
 * Responsibility stores the callback and sends a handshake. A successful result publishes true and
 * fires the stored callback. A failed result publishes false and also marks the connection as
 * lost. Deinitialize drops the pending callback, unsubscribes and resets the result.
 */
using UnityEngine;
using System;
using UniRx;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "HandshakeService", menuName = "TMagic/Location/Services/HandshakeService")]
    public class HandshakeService : ScriptableObject, ISingleResponsibilityService
    {
        [SerializeField] private CaCommandsDataProviderContainer _caCommandsDataProviderContainer;
        [SerializeField] private LocationSocketServer _server;
        [SerializeField] private BoolValue            _handshakeResult;
        [SerializeField] private BoolValue            _connected;
        [SerializeField] private bool                 _verbose;
        [SerializeField] private BoolValue            _verboseValue;

        private IDisposable _handshakesCT;

        private AtomicAction _responsibilityCallback = new AtomicAction();

        public void Initialize(Action callback = null, params object[] arguments)
        {
            // The null guard keeps repeated Initialize calls from adding a second result handler.
            if (_handshakesCT == null) _handshakesCT = _caCommandsDataProviderContainer.Interface.Handshakes.Subscribe((data) => onHandshakeResult(data.IsSucceeded));

            if (_verbose || _verboseValue.Value) Debug.LogError("HandshakeService initialized.");
            callback?.Invoke();
        }

        public void Responsibility(Action callback = null, params object[] arguments)
        {
            if (_verbose || _verboseValue.Value) Debug.LogError("Handshake sent...");
            // Replaces any pending callback, so only the latest Responsibility call is completed
            // by a success.
            _responsibilityCallback.Assign(callback.InvokeAfter(() => 
            {
                if (_verbose || _verboseValue.Value) Debug.LogError("Handshaked successfully.");
            }));
            _server.Handshake();
        }

        private void onHandshakeResult(bool value)
        {
            _handshakeResult.Publish(value);
            if (value) _responsibilityCallback.Invoke();
            else _connected.Publish(false);
        }

        public void Deinitialize(Action callback = null, params object[] arguments)
        {
            // Dismissing the callback first keeps a late result from completing it after teardown.
            _responsibilityCallback.Dismiss();
            _handshakesCT?.Dispose();
            _handshakesCT = null;

            _handshakeResult.ResetState();

            if (_verbose || _verboseValue.Value) Debug.LogError("HandshakeService deinitialized.");
            callback?.Invoke();
        }
    }
}
