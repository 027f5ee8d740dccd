/*
 * Raises OnClientDead with the id of a client that has died.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleClientDeadNotifier {
        event Action<int> OnClientDead;
    }
}
