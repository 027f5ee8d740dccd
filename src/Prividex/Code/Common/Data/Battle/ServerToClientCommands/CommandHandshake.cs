/*
 * Decodes a handshake reply that holds only a 16-bit status. Any status other than success is
 * logged as an error, and no further bytes are read.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandHandshake : AbstractCommand
    {
        protected override void ProcessCommandBytes()
        {
            CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();
            if (CommandStatus != BattleProtocol.CommandStatuses.Success)
            {
                Debug.LogError($"Command {CommandId} got status {CommandStatus}.");
                return;
            }
        }
    }
}
