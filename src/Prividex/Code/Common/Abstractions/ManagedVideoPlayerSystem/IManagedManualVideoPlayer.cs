/*
 * Video player set up by hand: assign Source, TargetTexture and Url, toggle WaitForFirstFrame and
 * PlayOnAwake, then call Prepare; OnPrepareComplete and IsPrepared report when preparation is
 * done.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.ManagedVideoPlayerSystem
{
    public interface IManagedManualVideoPlayer : IManagedVideoPlayerCommons
    {
        event Action OnPrepareComplete;
        UnityEngine.Video.VideoSource Source { set; }
        RenderTexture TargetTexture { set; }
        string Url { set; }
        bool WaitForFirstFrame { get; set; }
        bool PlayOnAwake { get; set; }
        uint Width { get; }
        uint Height { get; }
        void Prepare();
        bool IsPrepared { get; }
    }
}
