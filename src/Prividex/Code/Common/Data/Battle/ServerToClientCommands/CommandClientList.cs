/*
 * Parses a client list reply: after the status and an unused int32 size, it reads player records
 * until the payload ends. Each record is an int32 id, team and flags bytes, an int16-prefixed
 * UTF-8 nickname, a level byte, and current and maximum health as int32.
 */
using System.Collections.Generic;
using System.Text;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
	public class CommandClientList : AbstractCommand
	{
		public List<MainClientData> ClientDatas { get; private set; }
		
		protected override void ProcessCommandBytes()
		{
			CommandStatus = (BattleProtocol.CommandStatuses)CommandReader.ReadInt16();
			if (CommandStatus != BattleProtocol.CommandStatuses.Success)
			{
				UnityEngine.Debug.LogWarning(string.Format("Command {0} got status {1}.", CommandId, CommandStatus));
				return;
			}

			var structSize = CommandReader.ReadInt32();
			
			ClientDatas = new List<MainClientData>();
			
			// A fixed part of 16 bytes plus the name length forms one record. A truncated last
			// record makes a BinaryReader read throw EndOfStreamException.
			while (BytesLeft > 0)
			{
				var data = new MainClientData
				{
					ClientDataType = BattleProtocol.ClientListEventTypes.AddNewClient,
					UserId = CommandReader.ReadInt32(),  // id игрока, вошедшего в бой  (int32)
					TeamId = CommandReader.ReadByte(), // сторона, за которую он сражается в бою (int8)
					Flags = CommandReader.ReadByte(), // флаги (int8)
				};

				var userNameLength = CommandReader.ReadInt16();
				data.FailsafeNickname = Encoding.UTF8.GetString(CommandReader.ReadBytes(userNameLength));
			
				data.Level = CommandReader.ReadByte();
				data.CurrentHealthPoints = CommandReader.ReadInt32();
				data.MaximumHealthPoints = CommandReader.ReadInt32();
			
				ClientDatas.Add(data);
			}
		}
	}
}
