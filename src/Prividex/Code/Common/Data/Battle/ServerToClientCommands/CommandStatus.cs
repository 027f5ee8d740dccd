/*
 * Parses a battle status command: a status check, then flags and the total timer, and only when
 * the opponent-present flag is set, turn ownership, battle id, remaining time, opponent id and
 * turn number.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandStatus : AbstractCommand
    {
        public StatusData StatusData { get; private set; }
        protected override void ProcessCommandBytes()
        {
        	CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();

			if (CommandStatus != BattleProtocol.CommandStatuses.Success)
			{
				Debug.LogError(string.Format("Command {0} got status {1}.", CommandId, CommandStatus));
				return;
			}

			StatusData = new StatusData();

			var statusInfo = new StatusInfo();

			statusInfo.flags = CommandReader.ReadInt16();
			StatusData.TimerTotalSeconds = CommandReader.ReadInt16();

			// Bit 1 marks an opponent present and bit 2 whose turn it is; flags 3 sets both, but
			// flags 2 leaves IsMyTurn false, because the turn bit is checked only when an opponent
			// is present.
			StatusData.IsOpponentPresent = IsSet(1, ref statusInfo);
			if (StatusData.IsOpponentPresent)
			{
				StatusData.IsMyTurn = IsSet(2, ref statusInfo);
				StatusData.BattleId = CommandReader.ReadInt32();
				// Negative remaining seconds from the server are clamped to 0.
				StatusData.TimerRemainingSeconds = Math.Max((short) 0, CommandReader.ReadInt16());
				StatusData.OpponentId = CommandReader.ReadInt32();
				StatusData.TurnNumber = CommandReader.ReadInt32();
			}
        }

		[StructLayout(LayoutKind.Auto)]
		private struct StatusInfo
		{
			public short flags;
		}


		private static bool IsSet(short flag, ref StatusInfo a) 
        {
            return ((a.flags & (int)flag) == (int)flag);
        }
    }
}
