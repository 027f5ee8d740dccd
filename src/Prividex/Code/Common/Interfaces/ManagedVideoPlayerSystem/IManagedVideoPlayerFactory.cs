/*
 * Creates a manual video player attached to the given container GameObject.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem
{
    public interface IManagedVideoPlayerFactory
    {
        IManagedManualVideoPlayer ProduceManualVideoPlayer(GameObject container);
    }
}
