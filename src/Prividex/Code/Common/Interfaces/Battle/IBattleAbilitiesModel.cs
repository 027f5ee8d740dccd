/*
 * Looks up the ability models that belong to one participant id.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleAbilitiesModel {
        List<IOneAbilityModel> GetIAbilitiesOfParticipant(int participantId);
    }
}
