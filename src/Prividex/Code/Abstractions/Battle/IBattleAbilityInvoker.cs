/*
 * Single entry point that invokes a given ability model.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilityInvoker
    {
        void InvokeAbility(IOneAbilityModel abilityModel);
    }
}
