/*
 * Handles a request for ability info, given the ability model and an isMy flag.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilityInfoInvokeHandler
    {
        void HandleBattleAbilityInfoInvoke(
            IOneAbilityModel abilityModel,
            bool isMy
        );
    }
}
