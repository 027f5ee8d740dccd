/*
 * Video player driven by the caller. The source, target RenderTexture and URL are set through
 * write-only properties, then Prepare is called. Completion is signalled by OnPrepareComplete or
 * can be seen through IsPrepared.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

namespace Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem
{
    public interface IManagedManualVideoPlayer : IManagedVideoPlayerCommons
    {
        event Action OnPrepareComplete;

        VideoSource Source { set; }

        RenderTexture TargetTexture { set; }

        string Url { set; }

        bool WaitForFirstFrame { get; set; }

        bool PlayOnAwake { get; set; }

        /// <summary>
        /// Width and Height are unsigned, so neither can be negative.
        /// </summary>
        uint Width { get; }

        uint Height { get; }

        void Prepare();

        bool IsPrepared { get; }
    }
}
