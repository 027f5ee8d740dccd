/*
 * Accepts a manual video player to be prepared through this queue.
 */
namespace Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem
{
    public interface IManagedVideoPlayerQueue
    {
        void Prepare(IManagedManualVideoPlayer managedManualVideoPlayer);
    }
}
