/*
 * When a chat JS action carries a "reloadFrame" parameter, clears both connection flags, has the
 * game-state checker and current player model updater refresh, raises OnHotSwap, then sets
 * NeedToConnect true again.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.GameState;
using Prividex.Code.Common.Interfaces.HotSwap;
using Prividex.Code.Common.Interfaces.PlayerData;
using VelroLix;
using VelroLix.Chat.Interfaces;
using VelroLix.Markup;
using UniRx;
using UnityEngine;

namespace Prividex.Code.Modules.HotSwap
{
    internal class HotSwapController : ConvergedMonoBehaviour, IHotSwap
    {
        [SerializeField] private BoolValue ConnectedAsset;
        [SerializeField] private BoolValue NeedToConnect;
        [SerializeField] private JsActionReactiveValueSubscriberInterfaceInterfaceContainer chatJsActions;

        public event Action OnHotSwap;

        private void Start()
        {
            chatJsActions.Interface.ReactiveValue.Subscribe(OnJsAction);
        }

        private void OnJsAction(JsActionMarkupEvent eventData)
        {
            foreach (var parameter in eventData.Parameters)
            {
                if (parameter == "reloadFrame")
                {
                    // Both flags go false first, so subscribers see a disconnected state while the
                    // refresh runs.
                    NeedToConnect.Publish(false);
                    ConnectedAsset.Publish(false);

                    var gameStateChecker = Convergence.Ask<IGameStateChangeChecker>();

                    gameStateChecker.CheckGameStateChange();

                    var currentPlayerModelUpdater = Convergence.Ask<ICurrentPlayerModelUpdater>();

                    currentPlayerModelUpdater.UpdateCurrentPlayerModel();

                    OnHotSwap?.Invoke();

                    // Only NeedToConnect is restored here; ConnectedAsset stays false.
                    NeedToConnect.Publish(true);

                    // Stops at the first match, so a repeated "reloadFrame" reloads once per
                    // event.
                    break;
                }
            }
        }
    }
}
