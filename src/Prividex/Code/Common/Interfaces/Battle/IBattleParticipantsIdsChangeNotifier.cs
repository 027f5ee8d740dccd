using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// The int argument is the new id of the left (local) or right (opponent) fore participant.
    /// </summary>
    public interface IBattleParticipantsIdsChangeNotifier {
        event Action<int> OnLeftParticipantIdChange;
        event Action<int> OnRightParticipantIdChange;
    }
}
