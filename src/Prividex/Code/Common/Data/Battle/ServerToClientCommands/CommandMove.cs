/*
 * Reads a move reply that contains only a 16-bit status. It logs an error for any status other
 * than success, and nothing else is parsed.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandMove : AbstractCommand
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
