/*
 * Data of one ability. It carries an id, an effect id, texts, per-kind mana cost, a game mode
 * mask, effect data, a cooldown pair, an amount, a sort index and a texture. Cooldown, amount and
 * the turn flag are settable. Events are declared for changes to texture, clickability, amount and
 * cooldown.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IOneAbilityModel
    {
        int Id { get; }
        int EffectId { get; }
        string Title { get; }

        event Action OnTextureChange;

        event Action OnIsClickableStateChange;

        event Action OnAmountChange;

        event Action OnCooldownChange;

        string Description { get; }
        string ImageName { get; }
        AbilityTypes Type { get; }
        /// <summary>
        /// Raw short flags; HasTargetFlag checks a single AbilityTargetFlags value against them.
        /// </summary>
        short TargetFlags { get; }
        Dictionary<ManaKinds, int> ManaPointsByKind { get; }
        int GameModeBitMask { get; }
        AbilityEffectData EffectData { get; }
        /// <summary>
        /// Byte cooldown pair in which only the current value is settable.
        /// </summary>
        byte CooldownMaximum { get; }
        byte CooldownCurrent { get; set; }
        int Amount { get; set; }
        byte SortIndex { get; }
        Texture2D Texture { get; }
        bool IsAbilitysTurn { get; set; }

        bool HasTargetFlag(AbilityTargetFlags targetFlag);
    }
}
