/*
 * Decodes a server reply that gives a bot type for a user. It reads a 16-bit status and, only on
 * success, two 32-bit integers.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandGetBotType : AbstractCommand
    {
        public int UserId { get; private set; }
        public int BotTypeId { get; private set; }

        protected override void ProcessCommandBytes()
        {
            // The status comes first. On any other value the payload is not read, so UserId and
            // BotTypeId keep whatever they held before, which is 0 on a fresh instance.
            CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();

            if (CommandStatus != BattleProtocol.CommandStatuses.Success)
            {
                Debug.LogWarning($"Command {CommandId} got status {CommandStatus}.");
                return;
            }

            UserId = CommandReader.ReadInt32();
            BotTypeId = CommandReader.ReadInt32();
        }
    }
}
