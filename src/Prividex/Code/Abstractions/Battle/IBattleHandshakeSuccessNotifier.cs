/*
 * Declares the parameterless OnHandshakeSuccess event for subscribers to a successful handshake.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleHandshakeSuccessNotifier
    {
        event Action OnHandshakeSuccess;
    }
}
