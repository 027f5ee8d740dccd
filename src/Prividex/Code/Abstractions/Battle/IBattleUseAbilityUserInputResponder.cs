/*
 * Receives a user's ability use with the same parameters that SendAbilityUsage takes.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleUseAbilityUserInputResponder
    {
        void RespondToUseAbilityUserInput(
            int battleId,
            byte abilityType,
            int abilityId,
            short targetFlag,
            int targetData
        );
    }
}
