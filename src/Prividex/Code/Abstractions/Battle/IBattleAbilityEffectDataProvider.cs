/*
 * Effect data source that must be ready on application start. It resolves the data of one effect
 * from an articule id, a race and a participant type. GetEffectsCollections returns the list of
 * all effect collections.
 */
using System.Collections.Generic;
using Prividex.Code.Abstractions.MustReadyOnApplicationStart;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilityEffectDataProvider : IMustReadyOnApplicationStart
    {
        AbilityEffectData GetEffectData(int effectArticuleId, Races race, BattleParticipantTypes participantType);

        List<AbilityEffectsCollection> GetEffectsCollections();
    }
}
