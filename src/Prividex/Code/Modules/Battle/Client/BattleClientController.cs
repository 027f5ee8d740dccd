/*
 * Connects the battle client to the game server when the startup instruction arrives, and
 * disconnects on the shutdown instruction or a game-over event. Each time the connection comes up,
 * it sends a handshake with the game, user and auth ids, resets the error count and starts sending
 * a noop every ten seconds. A Success handshake reply raises OnHandshakeSuccess. After the fifth
 * connection error it shows a localized message, disconnects and sends a silent bug report.
 */
using Prividex.Code.Modules.AbstractClient;
using UnityEngine;
using LogType = UnityEngine.LogType;
using System;
using System.Collections;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporterProxy.Abstractions;
using UniRx;

namespace Prividex.Code.Modules.Battle.Client
{
    internal class BattleClientController : AbstractClientController, IBattleHandshakeSuccessNotifier, IBattleClientController
    {
        public event Action OnHandshakeSuccess;
        
        /// <summary>
        /// One cached wait object is reused by every loop iteration instead of allocating a new one
        /// each time.
        /// </summary>
        private readonly UnityEngine.WaitForSeconds waitTenSeconds = new UnityEngine.WaitForSeconds(10);

        private Coroutine noopCoroutine;
        private IBattleCommandsSender commandsSender;
        private IBattleGameStateData gameStateData;
        /// <summary>
        /// Counts errors since the last successful connection and is reset to zero in the Connected
        /// case.
        /// </summary>
        private int connectionAttempt;
        private string url;
        
        protected override void Start()
        {
            base.Start();
            commandsSender = convergence.Ask<IBattleCommandsSender>();
            
            var battleStartupInstructor = convergence.Ask<IBattleStartupInstructor>();
            battleStartupInstructor.OnBattleStartupInstruction += HandleBattleStartupInstruction;
            
            var battleShutdownInstructor = convergence.Ask<IBattleShutdownInstructor>();
            battleShutdownInstructor.OnBattleShutdownInstruction += Disconnect;

            OnConnectionStateChangeEvent += HandleConnectionStateChange;

            var battleCommandsDispatcher = convergence.Ask<IBattleCommandsDispatcher>();
            battleCommandsDispatcher.AddCommandHandler<CommandHandshake>(HandleHandshakeCommand);
            // The noop and cast-spell commands get empty handlers because they are accepted but
            // need no action here.
            battleCommandsDispatcher.AddCommandHandler<CommandNoop>(command => { });
            battleCommandsDispatcher.AddCommandHandler<CommandCastSpell>(command => { });
            battleCommandsDispatcher.AddCommandHandler<CommandEvent>(HandleEventCommand);
        }

        private void HandleEventCommand(CommandEvent command)
        {
            if (command.EventId == EventIds.GameOver)
            {
                Disconnect();
            }
        }

        private void HandleBattleStartupInstruction()
        {
            gameStateData = convergence.Ask<IBattleGameStateDataProvider>().GetStateData();
            var protocol = gameStateData.WebSocketProtocol;
            var host = gameStateData.Host;

            // This URL always uses the WebSocket port and is only used in the bug report text.
            url = $"{protocol}://{host}:{gameStateData.WebSocketPort}/";

            // WebGL builds connect with the configured WebSocket protocol and port, while other
            // platforms pass a null protocol and use the binary socket port.
            if (Application.platform == RuntimePlatform.WebGLPlayer)
                ConnectAndMaintain(gameStateData.WebSocketProtocol, gameStateData.Host, gameStateData.WebSocketPort);
            else
                ConnectAndMaintain(null, gameStateData.Host, gameStateData.BinarySocketPort);
        }
        
        protected override void OnError(string errorMessage)
        {
            base.OnError(errorMessage);
            // The message is shown only when the count reaches exactly 5. Later errors push the
            // count past 5 and do not repeat it unless a successful connection resets the count.
            if (++connectionAttempt == 5)
            {
                var languageProvider = convergence.Ask<IRawLocalizationDataProvider>();

                // The %PORT% placeholder is replaced with the WebSocket port even on platforms
                // that connect through the binary port.
                var message = languageProvider.GetLocalizedString("fight.connection_error_websocket")
                        .Replace("%PORT%", gameStateData.WebSocketPort.ToString())
                    ;
                
                convergence.Ask<IMessageDisplay>().ShowMessage(message);
                Disconnect();
                
                convergence.Ask<IBugReporterProxy>().SendSilentBugReport("BattleClientController could not connect to server.", $"URL: {url}", false);
            }
        }

        private void HandleHandshakeCommand(CommandHandshake command)
        {
            if (command.CommandStatus == CommandStatuses.Success)
            {
                OnHandshakeSuccess?.Invoke();
            }
        }

        private void HandleConnectionStateChange(ClientConnectionState connectionState)
        {
            this.Trace(LogType.Log, "#### Battle connection is:", connectionState);
            switch (connectionState)
            {
                case ClientConnectionState.Connected:
                    connectionAttempt = 0;
                    // gameStateData is set in HandleBattleStartupInstruction, which runs before
                    // any connection attempt, so the ids are available here.
                    convergence.Ask<IBattleCommandsSender>().SendHandshake(gameStateData.GameId, gameStateData.UserId, gameStateData.AuthId);
                    noopCoroutine = StartCoroutine(SendNoopPeriodically());
                    break;
                
                case ClientConnectionState.Disconnected:
                    // A Disconnected state can arrive without a prior Connected state, such as
                    // after a failed attempt, so there may be no coroutine to stop.
                    if (noopCoroutine == null) break;
                    StopCoroutine(noopCoroutine);
                    noopCoroutine = null;
                    break;
            }
        }

        private IEnumerator SendNoopPeriodically()
        {
            while (true)
            {
                // Waiting comes before sending, so the first noop goes out ten seconds after
                // connecting. The loop ends only when the Disconnected case stops the coroutine.
                yield return waitTenSeconds;
                commandsSender.SendNoop();
            }
        }
    }
}
