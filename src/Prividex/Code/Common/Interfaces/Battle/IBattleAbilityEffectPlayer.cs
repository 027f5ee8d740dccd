/*
 * Plays an effect from its data, optionally looping it, and returns a capsule for controlling the
 * effect.
 */
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleAbilityEffectPlayer {
        IBattleAbilityEffectCapsule PlayEffect(AbilityEffectData effectData, bool loop);
    }
}
