/*
 * Declares the parameterless OnStatusCommandProcessed event.
 */
using System;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IStatusCommandProcessedNotifier
    {
        event Action OnStatusCommandProcessed;
    }
}
