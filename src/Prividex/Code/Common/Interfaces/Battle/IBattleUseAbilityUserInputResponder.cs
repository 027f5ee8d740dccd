/*
 * Reacts to the user using an ability, with the same five arguments that
 * IBattleCommandsSender.SendAbilityUsage takes.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleUseAbilityUserInputResponder {
        void RespondToUseAbilityUserInput(Int32 battleId, Byte abilityType, Int32 abilityId, Int16 targetFlag, Int32 targetData);
    }
}
