/*
 * Reads a reply that carries only a 16-bit status.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandNoop : AbstractCommand
    {
        protected override void ProcessCommandBytes()
        {
            CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();

            // PendingEnd is accepted here alongside Success, so only other statuses are logged as
            // errors.
            if (CommandStatus != BattleProtocol.CommandStatuses.Success &&
                CommandStatus != BattleProtocol.CommandStatuses.PendingEnd)
            {
                Debug.LogError($"Command {CommandId} got status {CommandStatus}.");
            }
        }
    }
}
