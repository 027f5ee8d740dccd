/*
 * Announces that a status command has been processed.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IStatusCommandProcessedNotifier {
        event Action OnStatusCommandProcessed;
    }
}
