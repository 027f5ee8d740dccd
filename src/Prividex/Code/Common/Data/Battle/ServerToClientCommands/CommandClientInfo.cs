/*
 * Parses the extended data of one battle client. It reads the status, then user fields, mana and
 * health, avatar name, a completeness flag, buffs and state entries, in that fixed order. Many
 * wire fields are read only to advance the stream and are then dropped. On a non-success status it
 * returns early, leaving ClientDataExtended null and IsComplete false.
 */
using System.Text;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
	public class CommandClientInfo : AbstractCommand
	{
		public ExtendedClientData ClientDataExtended { get; private set; }
	
		public bool IsComplete { get; private set; }
		
		protected override void ProcessCommandBytes()
		{
			CommandStatus = (BattleProtocol.CommandStatuses)CommandReader.ReadInt16();
			
			if (CommandStatus != BattleProtocol.CommandStatuses.Success)
			{
				Debug.LogWarning(string.Format("Command {0} got status {1}.", CommandId, CommandStatus));
				return;
			}
			
			ClientDataExtended = new ExtendedClientData();
			
			// The call order mirrors the byte layout. Swapping any two parse steps would shift
			// every later field.
			ParseUserRelatedData();
			ParseManasAndHealthPoints();
			
			// The avatar name is an int16 byte count followed by that many UTF-8 bytes.
			var avatarNameLength = CommandReader.ReadInt16();
			ClientDataExtended.AvatarName = Encoding.UTF8.GetString(CommandReader.ReadBytes(avatarNameLength));

			// Any nonzero byte gives true.
			IsComplete = System.Convert.ToBoolean(CommandReader.ReadByte());
			
			ParseBuffs();
			ParseStateEntries();
		}

		private void ParseStateEntries()
		{
			ClientDataExtended.StateEntries = new System.Collections.Generic.List<StateEntryData>();
			
			var stateEntries = CommandReader.ReadInt16(); // Количество строк состояния (int16)
			// Each entry is three int32 values, or 12 bytes. With 5 entries, fewer than 60
			// remaining bytes skips the whole block and leaves the list empty.
			if (!(BytesLeft < stateEntries * 4 * 3))
			{
				for (var j = 0; j < stateEntries; j++)
				{
					var data = new StateEntryData
					{
						EffectId = CommandReader.ReadInt32(), // эффект (int32)
						Type = (StateEntryData.BuffType)CommandReader.ReadInt32(), // тип строки состояния (int32)
						Value = CommandReader.ReadInt32(), // на сколько изменяется (int32)
					};
					ClientDataExtended.StateEntries.Add(data);
				}
			}
		}

		private void ParseBuffs()
		{
			ClientDataExtended.Buffs = new System.Collections.Generic.List<BuffData>();
			
			var buffsCount = CommandReader.ReadInt16(); // Количество баффов у игрока (int16)
			for (var i = 0; i < buffsCount; i++)
			{
				var data = new BuffData
				{
					Type = (BattleProtocol.AbilityTypes)CommandReader.ReadSByte(), // тип (int8)
					
					Id = CommandReader.ReadInt32(), // идентификатор заклинания или эффекта (int32)
					ArticuleId = CommandReader.ReadInt32(), // артикул эффекта (int32)
					OvertimeEffectId = CommandReader.ReadInt32(), // эффект с визуалом (int32)
					UniqueId = CommandReader.ReadInt32(), // уникальный id (int32)
					DurationTurns = CommandReader.ReadByte(), // длительность (int8)
				};

				// Three length-prefixed blobs are read and discarded. If reading them throws,
				// parsing of buffs stops: buffs already added stay, the current one is dropped,
				// and state entries are then read from wherever the stream stopped.
				try
				{
					var paramsIdLength = CommandReader.ReadInt16(); // int16
					var paramsIdBytes = CommandReader.ReadBytes(paramsIdLength);

					var paramsScaleLength = CommandReader.ReadInt16(); // int16
					var paramsScaleBytes = CommandReader.ReadBytes(paramsScaleLength);

					var paramsValueLength = CommandReader.ReadInt16(); // int16
					var paramsValueBytes = CommandReader.ReadBytes(paramsValueLength);
				}
				catch (System.Exception)
				{
					return;
				}
				
				// Position, two angles and a flags byte are consumed only to reach the next buff.
				// They are not stored.
				var x = CommandReader.ReadInt16(); // X 
				var y = CommandReader.ReadInt16(); // Y 
				var z = CommandReader.ReadInt16(); // Z 

				var angleOne = CommandReader.ReadSingle();
				var angleTwo = CommandReader.ReadSingle();
				
				var flags = CommandReader.ReadByte();
				
				ClientDataExtended.Buffs.Add(data);
			}
		}

		private void ParseManasAndHealthPoints()
		{
			var manaKindsCount = CommandReader.ReadByte();
	
			ClientDataExtended.CurrentManaPointsByKind = new System.Collections.Generic.Dictionary<BattleProtocol.ManaKinds, int>();
			// Mana kinds are numbered from 1. With a count of 5, kinds 1 to 5 are read, and the
			// value for kind 4 is also stored as CurrentHealthPoints. With a count below 4, health
			// stays 0.
			for (byte i = 1; i <= manaKindsCount; i++)
			{
				var value = CommandReader.ReadInt32(); // Количество текущих очков магии каждой стихии (int32)

				ClientDataExtended.CurrentManaPointsByKind.Add((BattleProtocol.ManaKinds)i, value);

				if (i == 4)
				{
					ClientDataExtended.CurrentHealthPoints = value;
				}
			}
	
			ClientDataExtended.MaximumManaPointsByKind = new System.Collections.Generic.Dictionary<BattleProtocol.ManaKinds, int>();
			// The maximums follow the current values, one for each of the same kinds, and kind 4
			// again supplies the health maximum.
			for (var i = 1; i <= manaKindsCount; i++)
			{
				var value = CommandReader.ReadInt32(); // Максимальное количество очков магии каждой стихии (int32)

				ClientDataExtended.MaximumManaPointsByKind.Add((BattleProtocol.ManaKinds)(byte)i, value);

				if (i == 4)
				{
					ClientDataExtended.MaximumHealthPoints = value;
				}
			}
		}

		private void ParseUserRelatedData()
		{
			// The struct size is read but not used to skip ahead. Each field is consumed
			// individually, and the name and the trailing byte are discarded.
			var structSize = CommandReader.ReadInt32(); // Размер в байтах структуры с информацией о пользователе (int32)
			ClientDataExtended.UserId = CommandReader.ReadInt32(); // id пользователя (int32)
			var currentState = CommandReader.ReadByte(); // Текущее состояние (int8)
			var userNameLength = CommandReader.ReadInt16(); // длина имени
			var userName = CommandReader.ReadBytes(userNameLength);  // имя игрока
			var avatarTavernStateLength = CommandReader.ReadByte();
		}
	}
}
