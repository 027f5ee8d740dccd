/*
 * Registers a handshake handler with the battle commands dispatcher in Start. Each handshake
 * starts a coroutine that waits five seconds and then traces a message.
 */
using System.Collections;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Client
{
    internal class BattleServerEmulator : ConvergedMonoBehaviour
    {
        private IBattleCommandsDispatcher dispatcher;

        private void Start()
        {
            this.dispatcher = this.Convergence.Ask<IBattleCommandsDispatcher>();
            this.dispatcher.AddCommandHandler<CommandHandshake>(this.HandleHandshake);
        }

        private void HandleHandshake(CommandHandshake command)
        {
            this.StartCoroutine(this.OkGo());
        }

        private IEnumerator OkGo()
        {
            // WaitForSeconds uses scaled time, so the delay stretches or pauses with
            // Time.timeScale.
            yield return new WaitForSeconds(5);
            this.Trace("##### CuCo!");
        }
    }
}
