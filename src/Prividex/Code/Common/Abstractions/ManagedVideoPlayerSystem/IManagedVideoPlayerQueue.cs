/*
 * Accepts a manual video player to be prepared through the queue.
 */
namespace Prividex.Code.Common.Abstractions.ManagedVideoPlayerSystem
{
    public interface IManagedVideoPlayerQueue
    {
        void Prepare( IManagedManualVideoPlayer managedManualVideoPlayer );
    }

}
