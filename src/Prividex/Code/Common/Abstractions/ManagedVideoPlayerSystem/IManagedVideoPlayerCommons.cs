/*
 * Controls shared by managed video players: play, pause, stop, looping and playback speed, state
 * flags, an error event with its message, a loop-point event, the URL, and DestroySelf to remove
 * the player.
 */
using System;

namespace Prividex.Code.Common.Abstractions.ManagedVideoPlayerSystem
{
    public interface IManagedVideoPlayerCommons
    {
        void DestroySelf();
        event Action OnErrorReceived;
        event Action OnLoopPointReached;
        string ErrorMessage { get; }
        void Play();
        void Pause();
        void Stop();
        bool IsPlaying { get; }
        bool IsPaused { get; }
        bool IsLooping { get; set; }
        float PlaybackSpeed { get; set; }
        string Url { get; }
    }
}
