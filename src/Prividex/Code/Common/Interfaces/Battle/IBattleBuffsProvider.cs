/*
 * Lists the buff models that belong to one participant id.
 */
using System.Collections.Generic;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleBuffsProvider {
        List<IOneBuffModel> GetBuffsOfParticipant(int participantId);
    }
}
