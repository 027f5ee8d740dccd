/*
 * Video player that raises OnPlayStart and exposes its GameObject, on top of the common controls.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.ManagedVideoPlayerSystem
{
    public interface IManagedAutonomousVideoPlayer : IManagedVideoPlayerCommons
    {
        event Action OnPlayStart;
        GameObject GameObject { get; }
    }
}
