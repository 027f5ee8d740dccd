/*
 * Holds one buff's ids, display text, icon texture, remaining turns and completion flag, filled
 * from either BuffData or StateEntryData. Changes to the texture, the duration and the completion
 * flag raise events that OneBuffView listens to in order to redraw. A duration of 255 marks the
 * buff as perpetual, and both AllBuffsModel.DecrementDurations and the view read that flag.
 */
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Prividex.Code.Modules.Battle.Battlefield.Buffs
{
    internal class OneBuffModel : ScriptableObject, IOneBuffModel, IBattleAbilobuffModel
    {
        /// <summary>
        /// Starts at 0, and the perpetual flag follows it only through the DurationTurns setter.
        /// </summary>
        private byte durationTurns = 0;
        private Texture2D texture = null;
        private bool isComplete;

        public enum BuffTypes
        {
            Unset,
            Spell,
            Consumable,
            AutoAbility
        }

        internal event Action OnTextureChange;
        internal event Action OnDurationChange;
        internal event Action OnComplete;

        public int Id { get; set; }

        /// <summary>
        /// The event fires only when the value actually changes, so setting the same value twice
        /// redraws once.
        /// </summary>
        public bool IsComplete
        {
            get => isComplete;
            set
            {
                if (value != isComplete)
                {
                    isComplete = value;
                    OnComplete?.Invoke();
                }
            }
        }

        /// <summary>
        /// Buffs carry no mana cost or cooldown, so these interface members return fixed values.
        /// </summary>
        public Dictionary<BattleProtocol.ManaKinds, int> ManaPointsByKind => null;
        public bool IsPerpetual {  get; set; }
        public int ArticuleId { get; set; }
        public int EffectId { get; set; }
        public BuffTypes Type { get; set; }
        public byte CooldownMaximum => 0;
        public byte CooldownCurrent => 0;

        public string ImageName { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }

        /// <summary>
        /// Stays -1 until SetBuffData or SetEntryData copies in the unique id that
        /// RemoveBuffFromParticipant matches on.
        /// </summary>
        public int UniqueId { get; set; } = -1;

        internal byte DurationTurns
        {
            get => durationTurns;
            set
            {
                // IsPerpetual is recomputed only when the value changes. The field starts at 0, so
                // assigning 0 to a fresh model leaves IsPerpetual as it was.
                if (value != durationTurns)
                {
                    durationTurns = value;

                    IsPerpetual = durationTurns == 255; // 255 is infinite code
                }
            }
        }

        /// <summary>
        /// Every assignment raises OnTextureChange, even with the same texture, and the view then
        /// builds a new sprite.
        /// </summary>
        internal Texture2D Texture
        {
            set
            {
                texture = value;
                OnTextureChange?.Invoke();
            }

            get
            {
                return texture;
            }
        }

        internal void SetBuffData(BuffData buffData)
        {
            MyAssert.IsNotNull(buffData, "OneBuffModel, SetBuffData, buffData");

            Id = buffData.Id;
            // An ability type outside these three leaves Type as it was, which is Unset on a fresh
            // model.
            switch (buffData.Type)
            {
                case BattleProtocol.AbilityTypes.Spell:
                    Type = BuffTypes.Spell;
                    break;
                case BattleProtocol.AbilityTypes.Consumable:
                    Type = BuffTypes.Consumable;
                    break;
                case BattleProtocol.AbilityTypes.AutoAbility:
                    Type = BuffTypes.AutoAbility;
                    break;
            }
            // EffectId is taken from the articule id, so RemoveBuffsFromParticipantByEffectId
            // groups buffs by articule id.
            EffectId = buffData.ArticuleId;
            ArticuleId = buffData.ArticuleId;
            UniqueId = buffData.UniqueId;
            DurationTurns = buffData.DurationTurns;
            Title = buffData.Title;
            Description = buffData.Description;
            ImageName = buffData.ImageName;
        }

        internal void DecrementDuration()
        {
            // A buff at 3 turns goes to 2 and the view shows "2". With C#'s default unchecked
            // arithmetic, 0 wraps to 255, which the setter reads as perpetual.
            DurationTurns -= 1;

            OnDurationChange?.Invoke();
        }

        internal void SetEntryData(StateEntryData entryData)
        {
            MyAssert.IsNotNull(entryData, "OneBuffModel, SetEntryData, entryData");

            Id = entryData.EffectId;
            // Only Spell and Consumable are mapped here; any other entry type keeps the current
            // Type.
            switch (entryData.Type)
            {
                case StateEntryData.BuffType.Spell:
                    Type = BuffTypes.Spell;
                    break;
                case StateEntryData.BuffType.Consumable:
                    Type = BuffTypes.Consumable;
                    break;
            }
            EffectId = entryData.EffectId;
            ArticuleId = entryData.EffectId;
            UniqueId = entryData.UniqueId;
            // Buffs filled this way never count down, because DecrementDurations skips perpetual
            // buffs.
            DurationTurns = 255; // infinite code
            Title = entryData.Title;
            Description = entryData.Description;
            ImageName = entryData.ImageName;
        }
    }
}
