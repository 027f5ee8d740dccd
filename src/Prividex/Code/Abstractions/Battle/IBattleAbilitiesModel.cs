/*
 * Looks up the list of ability models for one participant id.
 */
using System.Collections.Generic;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilitiesModel
    {
        List<IOneAbilityModel> GetIAbilitiesOfParticipant(int participantId);
    }
}
