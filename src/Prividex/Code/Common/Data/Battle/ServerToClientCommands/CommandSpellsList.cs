/*
 * Parses a spells list command. It reads a status, the user id and a turn timer, then a
 * count-prefixed list of spells and, if at least two bytes remain, a count-prefixed list of
 * consumables, each filling an AbilityData. Fields carry no tags and are read strictly in
 * sequence, so any change to the read order misaligns everything after it.
 */
using Prividex.Code.Common.Data.Battle;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
    public class CommandSpellsList : AbstractCommand
    {
        public int UserId { get; private set; }
        public List<AbilityData> SpellsList { get; private set; }
        public List<AbilityData> ConsumablesList { get; private set; }
        protected override void ProcessCommandBytes()
	{
			// A non-success status is logged and parsing stops, leaving UserId at 0 and both lists
			// null.
			CommandStatus = (BattleProtocol.CommandStatuses) CommandReader.ReadInt16();
			
			if (CommandStatus != BattleProtocol.CommandStatuses.Success)
			{
				Debug.Log(string.Format("Command {0} got status {1}.", CommandId, CommandStatus));
				return;
			}

			UserId = CommandReader.ReadInt32();

			// Read only to keep the reader aligned; the value is not kept.
			var timeToEndTurn = CommandReader.ReadInt32();
	        
			// The count is an Int16; zero or a negative value runs no iterations and leaves
			// SpellsList empty.
			var spellCount = CommandReader.ReadInt16();

			SpellsList = new List<AbilityData>();

			for (var i = 0; i < spellCount; i++)
			{
				var spellData = new AbilityData();

				spellData.Type = BattleProtocol.AbilityTypes.Spell;
				spellData.Id = CommandReader.ReadInt32();
				spellData.EffectId = CommandReader.ReadInt32();
				spellData.SortIndex = CommandReader.ReadByte();

				spellData.ManualTargetFlags = CommandReader.ReadInt16();

				// Mana costs are a byte count followed by that many Int32 values, keyed by 1-based
				// position, so a count of 3 maps the values to ManaKinds 1, 2 and 3.
				var manaCount = CommandReader.ReadByte();

				spellData.ManaPointsByKind = new Dictionary<BattleProtocol.ManaKinds, int>();

				for (int j = 1; j <= manaCount; j++)
				{
					var manaCountValue = CommandReader.ReadInt32();
					spellData.ManaPointsByKind.Add((BattleProtocol.ManaKinds) (byte) j, manaCountValue);
				}

				spellData.CooldownCurrent = CommandReader.ReadByte();
				spellData.GameModesBitMask = CommandReader.ReadInt32();

				var unknown2 = CommandReader.ReadInt32();

				// Three Int16-length-prefixed byte blocks are read and discarded; for spells a
				// failure is swallowed, and parsing continues with the effect fields from the
				// reader's current position.
				try
				{
					var bonusCount = CommandReader.ReadInt16();
					var bonusBytes = CommandReader.ReadBytes(bonusCount);

					var debuffCount = CommandReader.ReadInt16();
					var debuffBytes = CommandReader.ReadBytes(debuffCount);

					var contamCount = CommandReader.ReadInt16();
					var contamBytes = CommandReader.ReadBytes(contamCount);
				}
				catch (Exception)
				{
					// ignored
				}

				spellData.EffectData = new AbilityEffectData();
				var effectData = spellData.EffectData;

				// Arguments evaluate left to right, so the first Int16 is X and the second Y; the
				// angle is negated, so 90 becomes a Z rotation of -90, and scale Z is fixed at 1.
				effectData.Position = new Vector3(CommandReader.ReadInt16(), CommandReader.ReadInt16());
				effectData.EulerAngles = new Vector3(0, 0, -CommandReader.ReadInt16());
				effectData.Scale = new Vector3(CommandReader.ReadSingle(), CommandReader.ReadSingle(), 1);
				effectData.Layer = (AbilityEffectData.Layers)CommandReader.ReadByte();

				spellData.CooldownGroup = CommandReader.ReadInt16();
				spellData.CooldownMaximum = CommandReader.ReadByte();

				SpellsList.Add(spellData);
			}

			ConsumablesList = new List<AbilityData>();

			// With fewer than two bytes left, ConsumablesList stays an empty list rather than
			// null.
			if (BytesLeft >= 2)
			{
				int consumableCount = CommandReader.ReadInt16();

				for (var i = 0; i < consumableCount; i++)
				{
					// Consumables have no mana costs; they read cooldown group and maximum before
					// the current cooldown, then an Int32 amount and the game mode mask.
					var consumable = new AbilityData();

					consumable.Type = BattleProtocol.AbilityTypes.Consumable;
					consumable.Id = CommandReader.ReadInt32();
					consumable.EffectId = CommandReader.ReadInt32();
					consumable.SortIndex = CommandReader.ReadByte();
					consumable.ManualTargetFlags = CommandReader.ReadInt16();
					consumable.CooldownGroup = CommandReader.ReadInt16();
					consumable.CooldownMaximum = CommandReader.ReadByte();
					consumable.CooldownCurrent = CommandReader.ReadByte();
					consumable.Amount = CommandReader.ReadInt32();
					consumable.GameModesBitMask = CommandReader.ReadInt32();

					// Unlike the spell loop, a failure in these byte blocks is rethrown naming the
					// consumable id, which ends the whole parse.
					try
					{
						var bonusCount = CommandReader.ReadInt16();
						var bonusBytes = CommandReader.ReadBytes(bonusCount);

						var debuffCount = CommandReader.ReadInt16();
						var debuffBytes = CommandReader.ReadBytes(debuffCount);

						var contamCount = CommandReader.ReadInt16();
						var contamBytes = CommandReader.ReadBytes(contamCount);
					}
					catch (Exception ex)
					{
						throw new Exception(string.Format("{0} failed to parse consumable id '{1}', sorry. Original exception message: {2}", nameof(CommandSpellsList), consumable.Id, ex.Message));
					}

					consumable.EffectData = new AbilityEffectData();
					var effectData = consumable.EffectData;

					effectData.Position = new Vector3(CommandReader.ReadInt16(), CommandReader.ReadInt16());
					effectData.EulerAngles = new Vector3(0, 0, -CommandReader.ReadInt16());
					effectData.Scale = new Vector3(CommandReader.ReadSingle(), CommandReader.ReadSingle(), 1);
					effectData.Layer = (AbilityEffectData.Layers)CommandReader.ReadByte();

					ConsumablesList.Add(consumable);
				}
			}
		}
    }
}
