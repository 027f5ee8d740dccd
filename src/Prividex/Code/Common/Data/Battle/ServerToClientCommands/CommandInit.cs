/*
 * Reads an init reply made of a 16-bit status alone. It logs a warning, not an error, when the
 * status is anything but success.
 */
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandInit : AbstractCommand
    {
        protected override void ProcessCommandBytes()
        {
            CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();

            if (CommandStatus != BattleProtocol.CommandStatuses.Success)
            {
                Debug.LogWarning($"Command {CommandId} got status {CommandStatus}.");
            }
        }
    }
}
