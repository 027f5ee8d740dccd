/*
 * Reads a status-only reply with a stricter check than CommandNoop: only Success passes, so
 * PendingEnd or any other status is logged as an error.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandNoop2 : AbstractCommand
    {
        protected override void ProcessCommandBytes()
        {
            CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();

            if (CommandStatus != BattleProtocol.CommandStatuses.Success)
            {
                Debug.LogError($"Command {CommandId} got status {CommandStatus}.");
            }
        }
    }
}
