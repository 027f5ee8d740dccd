/*
 * Supplies the QueueProcessor instance used by battle code.
 */
using Prividex.Code.Common.Utils;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleQueueProcessorProvider
    {
        QueueProcessor GetQueueProcessor();
    }
}
