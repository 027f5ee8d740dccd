/*
 * Opens and closes the location server connection as a lifecycle service. Initialize subscribes
 * once to connect, fail and close events, which publish the connection result. A success also
 * fires the callback stored by Responsibility. Responsibility waits for the server to report it is
 * initialized, then connects. Deinitialize disconnects first when connected and tears everything
 * down only after the close event arrives. Otherwise it tears down at once.
 */
using UnityEngine;
using System;
using UniRx;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "ConnectService", menuName = "TMagic/Location/Services/ConnectService")]
    public class ConnectService : ScriptableObject, ISingleResponsibilityService
    {
        [SerializeField] private ServerDataProviderContainer _serverDataProviderContainer;
        [SerializeField] private LocationSocketServer  _server;
        [SerializeField] private BoolValue             _connectedResult;
        [SerializeField] private bool                  _verbose;
        [SerializeField] private BoolValue             _verboseValue;
        [SerializeField] private BoolValue             _needToConnect;

        private IDisposable _serverInitializedCT;

        private IDisposable _connectsCT;
        private IDisposable _connectFailsCT;
        private IDisposable _connectClosesCT;

        private IDisposable _disposeProceduresCT;

        private AtomicAction _responsibilityCallback = new AtomicAction();

        public void Initialize(Action callback = null, params object[] arguments)
        {
            // The null guards make repeated Initialize calls keep the existing subscriptions.
            if (_connectsCT == null) _connectsCT = _serverDataProviderContainer.Interface.Connections.Subscribe((data) => onConnectResult(true));
            if (_connectFailsCT == null) _connectFailsCT = _serverDataProviderContainer.Interface.ConnectFails.Subscribe((data) => onConnectResult(false));
            if (_connectClosesCT == null) _connectClosesCT = _serverDataProviderContainer.Interface.ConnectCloses.Subscribe((data) => onConnectResult(false));

            if (_verbose || _verboseValue.Value) Debug.LogError("ConnectService initialized.");
            callback?.Invoke();
        }

        private void onConnectResult(bool value)
        {
            _connectedResult.Publish(value);
            // Only a successful connection completes Responsibility. Failures and closes just
            // publish false.
            if (value) _responsibilityCallback.Invoke();
        }

        public void Responsibility(Action callback = null, params object[] arguments)
        {
            if (_verbose || _verboseValue.Value) Debug.LogError("Connecting...");
            // Replaces any previously stored callback with this one, wrapped with a verbose log.
            _responsibilityCallback.Assign(callback.InvokeAfter(() => 
            {
                if (_verbose || _verboseValue.Value) Debug.LogError("Connected.");
            }));

            if (_serverInitializedCT != null)
            {
                _serverInitializedCT.Dispose();
                _serverInitializedCT = null;
            }

            // Take(1) connects once, on the first true Initialized value. Any earlier wait was
            // disposed above, so repeated calls never stack connects.
            _serverInitializedCT = _server.Initialized.Where(val => val).Take(1).Subscribe(_ => _server.Connect());
        }

        public void Deinitialize(Action callback = null, params object[] arguments)
        {
            Action wrappedCallback = callback.InvokeAfter(() => 
            {
                if (_verbose || _verboseValue.Value) Debug.LogError("ConnectService deinitialized.");
            });

            if (_server.IsConnected)
            {
                // Teardown is deferred until the server reports the close, so the callback runs
                // after disconnection.
                _disposeProceduresCT = _serverDataProviderContainer.Interface.ConnectCloses.Subscribe(_ => disposeProcedures(wrappedCallback));
                _server.Disconnect();
            }
            else disposeProcedures(wrappedCallback);
        }

        private void disposeProcedures(Action callback = null)
        {
            // Dismissing the stored callback keeps a late connect event from completing an
            // abandoned Responsibility.
            _responsibilityCallback.Dismiss();

            _serverInitializedCT?.Dispose();
            _serverInitializedCT = null;

            _connectsCT?.Dispose();
            _connectsCT = null;

            _connectFailsCT?.Dispose();
            _connectFailsCT = null;

            _connectClosesCT?.Dispose();
            _connectClosesCT = null;

            _disposeProceduresCT?.Dispose();
            _disposeProceduresCT = null;

            // Clears the published connection state so the next session starts fresh.
            _connectedResult.ResetState();

            callback?.Invoke();
        }
    }
}
