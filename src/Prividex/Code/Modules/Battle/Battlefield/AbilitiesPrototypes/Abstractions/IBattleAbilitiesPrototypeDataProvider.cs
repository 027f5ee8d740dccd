/*
 * Sets out a source of ability prototypes that becomes ready at some point; callers check IsReady
 * or subscribe to OnReady before reading the list or looking up by id.
 */
using System;
using System.Collections.Generic;

namespace Prividex.Code.Modules.Battle.Battlefield.AbilitiesPrototypes.Abstractions
{
    public interface IBattleAbilitiesPrototypeDataProvider
    {
        List<AbilityPrototypeData> AbilitiesPrototypesDatas { get; }
        AbilityPrototypeData GetAbilityPrototypeData(int abilityEffectId);

        event Action OnReady;
        
        bool IsReady { get; }
    }
}
