/*
 * Supplies a QueueProcessor to battle code.
 */
using Prividex.Code.Common.Utils;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleQueueProcessorProvider {
        QueueProcessor GetQueueProcessor();
    }
}
