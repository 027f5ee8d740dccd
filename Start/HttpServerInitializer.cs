using com.rensavik.Unity.Convergence;
using Prividex.Code.Common.Interfaces;
using UniRx;
using UnityEngine;
using VelroLix;
using VelroLix.Values.Simple;
using VelroLix.Values.Simple.Prividex;

namespace Start
{
    /// <summary>
    /// Stands in for the HTTP half of 007's ServerInitializer (the map client's, not in the build yet): publishes
    /// the registry into the connector value, and once all is ready the main host into HttpHost and HttpServer's
    /// readiness, which the chat's models wait for.
    /// </summary>
    internal class HttpServerInitializer : MonoBehaviour
    {
        [SerializeField] private Convergence _connector;
        [SerializeField] private ConvergenceConnectorValue _convergenceConnector;
        [SerializeField] private StringValue _httpHost;
        [SerializeField] private HttpServer _httpServer;

        private void Awake() => _convergenceConnector.Publish(_connector);

        private void Start()
        {
            var onAllReadyNotifier = _convergenceConnector.Value.Ask<IOnAllReadyNotifier>();
            if (onAllReadyNotifier.IsReady)
                Load();
            else
                onAllReadyNotifier.OnAllReady += Load;
        }

        private void Load()
        {
            var http = _convergenceConnector.Value.Ask<IMainHostNameProvider>().GetMainHostUrl();
            _httpHost.Publish(http.Substring(0, http.Length - 1));
            (_httpServer.IsInitialized as ReactiveProperty<bool>).Value = true;
        }
    }
}
