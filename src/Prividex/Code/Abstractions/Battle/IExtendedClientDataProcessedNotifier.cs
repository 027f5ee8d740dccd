/*
 * Raises OnExtendedClientDataProcessed with the ExtendedClientData that was processed.
 */
using System;
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IExtendedClientDataProcessedNotifier
    {
        event Action<ExtendedClientData> OnExtendedClientDataProcessed;
    }
}
