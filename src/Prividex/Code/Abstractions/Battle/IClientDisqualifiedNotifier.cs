/*
 * Raises the int id of a client that is disqualified.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IClientDisqualifiedNotifier
    {
        event Action<int> OnClientDisqualified;
    }
}
