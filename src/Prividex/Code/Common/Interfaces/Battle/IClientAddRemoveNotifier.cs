/*
 * Raises events with the id of a client that was added or removed.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IClientAddRemoveNotifier {
        event Action<int> OnClientAdded;
        event Action<int> OnClientRemoved;
    }
}
