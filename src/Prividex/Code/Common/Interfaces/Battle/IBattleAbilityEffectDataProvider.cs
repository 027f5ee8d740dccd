/*
 * Its base interface requires it to be ready at application start. It looks up ability effect data
 * by effect articule id, race and participant type, and it also lists every effect collection.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleAbilityEffectDataProvider : IMustReadyOnApplicationStart {
        AbilityEffectData GetEffectData(Int32 effectArticuleId, Races race, BattleParticipantTypes participantType);
        List<AbilityEffectsCollection> GetEffectsCollections();
    }
}
