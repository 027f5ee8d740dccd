/*
 * Declares the parameterless OnMove event.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IOnMoveNotifier
    {
        event Action OnMove;
    }
}
