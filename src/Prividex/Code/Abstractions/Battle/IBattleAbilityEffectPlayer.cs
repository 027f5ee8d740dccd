/*
 * Starts an effect from its data, looping or not, and returns a capsule for controlling that
 * effect.
 */
using Prividex.Code.Common.Data.Battle;
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilityEffectPlayer
    {
        IBattleAbilityEffectCapsule PlayEffect(
            AbilityEffectData effectData,
            bool loop
        );
    }
}
