using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using UnityEngine;
using VelroLix;
using VelroLix.Values.Simple;
using VelroLix.Values.Simple.Prividex;

namespace Start
{
    /// <summary>
    /// Publishes the hero's id and nick (the map client's handshake user, which the chat's menus and the trade read)
    /// from the current player's data once all is ready: nothing in the build publishes them.
    /// </summary>
    internal class HeroValues : MonoBehaviour
    {
        [SerializeField] private ConvergenceConnectorValue _convergenceConnector;
        [SerializeField] private IntValue _heroId;
        [SerializeField] private StringValue _heroNick;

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
