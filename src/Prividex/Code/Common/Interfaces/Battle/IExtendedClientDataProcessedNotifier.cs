/*
 * Raises an event carrying extended client data once that data has been processed.
 */
using System;
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IExtendedClientDataProcessedNotifier {
        event Action<ExtendedClientData> OnExtendedClientDataProcessed;
    }
}
