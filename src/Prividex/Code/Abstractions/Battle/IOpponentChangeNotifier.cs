/*
 * Declares the parameterless OnOpponentChange event.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IOpponentChangeNotifier
    {
        event Action OnOpponentChange;
    }
}
