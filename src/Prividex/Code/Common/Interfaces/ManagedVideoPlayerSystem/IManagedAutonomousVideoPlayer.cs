/*
 * Extends the common video player contract with a play-start event and access to the player's
 * GameObject; unlike the manual player, it exposes no Prepare step.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem
{
    public interface IManagedAutonomousVideoPlayer : IManagedVideoPlayerCommons
    {
        event Action OnPlayStart;

        GameObject GameObject { get; }
    }
}
