/*
 * Declares one callback taking an ability model plus a boolean isMy flag, returning nothing.
 */
using Prividex.Code.Common.Interfaces.Battle;

namespace Prividex.Code.Modules.Battle.Abstractions
{
    public interface IBattleAbilityInfoInvokeHandler
    {
        void HandleBattleAbilityInfoInvoke(IOneAbilityModel abilityModel, bool isMy);
    }
}
