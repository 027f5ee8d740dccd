/*
 * Declares a single operation that takes an ability model and returns nothing.
 */
using Prividex.Code.Common.Interfaces.Battle;

namespace Prividex.Code.Modules.Battle.Abstractions
{
    public interface IBattleAbilityInvoker
    {
        void InvokeAbility(IOneAbilityModel abilityModel);
    }
}
