/*
 * Parses a cast-spell reply. After the id it reads only the int16 status and logs a warning if the
 * status is not Success.
 */
using Prividex.Code.Common.Data.Battle;
using UnityEngine;

namespace  Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
	public class CommandCastSpell : AbstractCommand
	{
		protected override void ProcessCommandBytes()
		{
			CommandStatus = (BattleProtocol.CommandStatuses)CommandReader.ReadInt16();
			
			if (CommandStatus != BattleProtocol.CommandStatuses.Success)
			{
				Debug.LogWarning(string.Format("Command {0} got status {1}.", CommandId, CommandStatus));
			}
		}
	}
}
