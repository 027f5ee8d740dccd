/*
 * Raises an int client id when a client is added or removed.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IClientAddRemoveNotifier
    {
        event Action<int> OnClientAdded;
        event Action<int> OnClientRemoved;
    }
}
