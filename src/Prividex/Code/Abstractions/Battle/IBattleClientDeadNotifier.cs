/*
 * Raises OnClientDead with the int id of the client concerned.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleClientDeadNotifier
    {
        event Action<int> OnClientDead;
    }
}
