/*
 * Contract for one battle ability. It carries fixed data such as id, effect, title, image, mana
 * cost by kind and a game-mode bit mask. It also carries mutable cooldown and amount, with change
 * events for those and for the texture and clickable state.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IOneAbilityModel {
        event Action OnTextureChange;
        event Action OnIsClickableStateChange;
        event Action OnAmountChange;
        event Action OnCooldownChange;

        int Id { get; }
        int EffectId { get; }
        string Title { get; }
        string Description { get; }
        string ImageName { get; }
        AbilityTypes Type { get; }
        short TargetFlags { get; }
        Dictionary<ManaKinds, int> ManaPointsByKind { get; }
        int GameModeBitMask { get; }
        AbilityEffectData EffectData { get; }
        byte CooldownMaximum { get; }
        byte CooldownCurrent { get; set; }
        int Amount { get; set; }
        byte SortIndex { get; }
        Texture2D Texture { get; }

        Boolean IsAbilitysTurn { get; set; }

        /// <summary>
        /// TargetFlags exposes the raw short, the same type that SendAbilityUsage takes as
        /// targetFlag. HasTargetFlag, by contrast, asks about one typed AbilityTargetFlags value.
        /// </summary>
        bool HasTargetFlag(AbilityTargetFlags targetFlag);
    }
}
