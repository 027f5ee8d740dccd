using com.rensavik.Unity.Convergence;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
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
    /// readiness, which the chat's models wait for, and the hero's id and nick (the map client's handshake user) from
    /// the current player's data.
    /// </summary>
    internal class HttpServerInitializer : MonoBehaviour
    {
        [SerializeField] private Convergence _connector;
        [SerializeField] private ConvergenceConnectorValue _convergenceConnector;
        [SerializeField] private StringValue _httpHost;
        [SerializeField] private HttpServer _httpServer;
        [SerializeField] private IntValue _heroId;
        [SerializeField] private StringValue _heroNick;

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
            var player = _convergenceConnector.Value.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();
            void Hero()
            {
                _heroId.Publish((int)player.PlayerId);
                _heroNick.Publish(player.Nickname);
            }
            if (player.IsPopulated) Hero();
            else player.OnPopulated += Hero;
        }
    }
}
