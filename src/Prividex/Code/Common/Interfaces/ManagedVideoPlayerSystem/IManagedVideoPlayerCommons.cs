/*
 * Members shared by both managed video player kinds: Play, Pause and Stop with their state flags,
 * looping and playback speed, error and loop-end events, the last error text, the URL, and
 * DestroySelf for disposal.
 */
using System;

namespace Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem
{
    public interface IManagedVideoPlayerCommons
    {
        void DestroySelf();
        
        /// <summary>
        /// The event carries no arguments; the error text is read from ErrorMessage.
        /// </summary>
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
