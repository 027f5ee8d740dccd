/*
 * Plain data holders for battle state: the battlefield and its chips, ability visual effects and
 * their per-race lookup, abilities, buffs, status-line entries, per-client data, mana changes and
 * turn status. Most types only carry values that parsers such as the server-to-client commands
 * fill in. AbilityEffectsCollection is the only type with behaviour: it finds an effect by race
 * and participant type, treating Races.All and BattleParticipantTypes.Unset as wildcards. BuffData
 * derives IsPerpetual from its duration byte.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using UnityEngine;

namespace Prividex.Code.Common.Data.Battle
{
	public class BattlefieldData
	{
		public byte FieldWidth { get; set; }
		
		public byte FieldHeight { get; set; }

		public string Description { get; set; }
		
		public List<ChipData> Chips { get; set; }
	}
	
	public class ChipData
	{
		public BattleProtocol.ChipTypes Type;
		public byte Level;
	}

	/// <summary>
	/// [Serializable] with public fields and Vector3 values lets Unity's serializer store these
	/// effect settings, for example in a serialized asset or inspector.
	/// </summary>
	[Serializable]
	public class AbilityEffectData
	{
		/// <summary>
		/// Byte-backed enum, so UnderChips is 0 and OverChips is 1.
		/// </summary>
		public enum Layers : byte
		{
			UnderChips,
			OverChips
		}
        
		public bool ManyFramesMode;
		public bool ShowAlways;
		public Layers Layer;
		public Vector3 Position;
		public Vector3 EulerAngles;
		public Vector3 Scale;
		public float Speed;
		public string Title;
		public string FileName;
		public Races Race;
		public BattleParticipantTypes ParticipantType;
	}

	[Serializable]
	public class AbilityEffectsCollection
	{
		public string Title;
		public List<int> ArticuleIds;
		public List<AbilityEffectData> EffectDatas;

		/// <summary>
		/// Returns the first entry, in list order, whose race matches or is Races.All and whose
		/// participant type matches or is Unset; it returns null if none matches. Order decides
		/// ties: with [All/Unset, Elf/Unset], a lookup for Elf returns the All entry. A null
		/// EffectDatas throws NullReferenceException.
		/// </summary>
		public AbilityEffectData GetEffectData(Races race, BattleParticipantTypes participantType)
		{
			return EffectDatas.Find(data => (data.Race == race || data.Race == Races.All) && 
				(data.ParticipantType == participantType || data.ParticipantType == BattleParticipantTypes.Unset));
		}

		/// <summary>
		/// Removes only the first occurrence. The class does not override Equals, so the match is
		/// by reference. An absent entry leaves the list unchanged.
		/// </summary>
		public void RemoveEffect(AbilityEffectData effectData)
		{
			EffectDatas.Remove(effectData);
		}

		public void AddEffect(AbilityEffectData effectData)
		{
			// No duplicate check, so adding the same instance twice makes it appear twice in the
			// list.
			EffectDatas.Add(effectData);
		}
	}
	
	public class AbilityData
	{
		public BattleProtocol.AbilityTypes Type { get; set; }
		
		public int Id { get; set; }

		public int EffectId { get; set; }
		
		public short ManualTargetFlags { get; set; }
		
		public Dictionary<BattleProtocol.ManaKinds, int> ManaPointsByKind { get; set; }
		
		public int GameModesBitMask { get; set; }
		
		public short CooldownGroup { get; set; }
		
		// индекс отображения в море заклинаний
		public byte SortIndex { get; set; }
		
		public byte CooldownMaximum { get; set; }
		
		// состояние перезарядки
		// 0 - готово, 1 - нужно подождать 1 ход, 2 - нужно подождать 2 хода и т.д.
		public byte CooldownCurrent { get; set; }

		// для расходуемых способностей - их количество
		public int Amount { get; set; }
		
		public string Title { get; set; }
		
		public string Description { get; set; }
		
		public string ImageName { get; set; }
		
		// Данные для эффекта заклинания
		public AbilityEffectData EffectData { get; set; }
	}
	
	public class BuffData
	{
		public BattleProtocol.AbilityTypes Type { get; set; }
		
		public int Id { get; set; }
		
		public int ArticuleId { get; set; }
		
		// эффект с визуалом, показываемым когда висит этот бафф
		public int OvertimeEffectId { get; set; }
		
		public int UniqueId { get; set; }
		
		// 255 - это постоянный эффект
		public byte DurationTurns { get; set; }
		
		public string Title { get; set; }
		
		public string Description { get; set; }
		
		public string ImageName { get; set; }

		public bool IsPerpetual
		{
			// Only exactly 0xff counts as perpetual, so a buff with 254 turns is still finite.
			get { return DurationTurns == 0xff; }
		}
	}

	public class StateEntryData
	{
		/// <summary>
		/// Unset, Spell and Consumable take the values 0, 1 and 2, matching the documented codes.
		/// CommandClientInfo casts a raw int32 to this type, so any other number is stored without
		/// a check.
		/// </summary>
		public enum BuffType
		{
			Unset,
			Spell,
			Consumable
		}
		
		public int EffectId { get; set; }
		
		/// Тип строки состояния: 
		/// 0x00 - не определено (такое быть не должно) 
		/// 0x01 - заклинание, изменяющее состояние 
		/// 0x02 - тонизирующее (временный эффект)
		public BuffType Type { get; set; }
		
		/// Величина изменения эффекта
		public int Value { get; set; }
		
		public int UniqueId { get; set; }
		
		public string Title { get; set; }
		
		public string Description { get; set; }
		
		public string ImageName { get; set; }
	}

	/// <summary>
	/// Filled by CommandClientInfo. The health fields repeat the mana entry of kind 4 taken from
	/// the same payload.
	/// </summary>
	public class ExtendedClientData
	{
		public int UserId { get; set; }
		
		public List<BuffData> Buffs { get; set; }
		
		public List<StateEntryData> StateEntries { get; set; }
		
		// имя файла аватара
		public string AvatarName { get; set; }
			
		// Максимальное количество очков здоровья
		public int MaximumHealthPoints { get; set; }
	
		// Максимальное количество магических очков
		public Dictionary<BattleProtocol.ManaKinds, int> MaximumManaPointsByKind { get; set; }
		
		// Текущее количество очков здоровья.
		public int CurrentHealthPoints { get; set; }
	
		// Текущее количество магических очков
		public Dictionary<BattleProtocol.ManaKinds, int> CurrentManaPointsByKind { get; set; }
	}

	/// <summary>
	/// CommandClientList fills these with ClientDataType set to AddNewClient for every record.
	/// </summary>
	public class MainClientData
	{
		public BattleProtocol.ClientListEventTypes ClientDataType { get; set; }
		
		public int UserId { get; set; }
		
		public byte Flags { get; set; }
		
		public byte TeamId { get; set; }
		
		public string FailsafeNickname { get; set; }
		
		public byte Level { get; set; }
		
		public int CurrentHealthPoints { get; set; }
		
		public int MaximumHealthPoints { get; set; }
	}

	public class ManaChangeData
	{
		public bool IsMaximumChanged { get; set; }
		
		public BattleProtocol.ManaKinds ManaKind { get; set; }
		
		public int NewValue { get; set; }
	}

	public class StatusData
	{
		public bool IsOpponentPresent { get; set; }
		
		public bool IsMyTurn { get; set; }
		
		public int BattleId { get; set; }
		
		public short TimerTotalSeconds { get; set; }
		
		public short TimerRemainingSeconds { get; set; }
		
		public int OpponentId { get; set; }
		
		public int TurnNumber { get; set; }
		
		public bool AmIStunned { get; set; }
		
		public bool IsOpponentStunned { get; set; }
	}
}
