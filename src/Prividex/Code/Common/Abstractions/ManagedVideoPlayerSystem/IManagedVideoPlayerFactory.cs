/*
 * Creates a manual video player for the given container GameObject.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.ManagedVideoPlayerSystem
{
    public interface IManagedVideoPlayerFactory
    {
        IManagedManualVideoPlayer ProduceManualVideoPlayer( GameObject container );
    }

}
