/*
 * Returns the list of buff models for one participant id.
 */
using System.Collections.Generic;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleBuffsProvider
    {
        List<IOneBuffModel> GetBuffsOfParticipant(int participantId);
    }
}
