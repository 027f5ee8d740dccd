/*
 * Defines the abstract Unity component contract for playing a sequence from a descriptor URL:
 * subclasses supply playback start and stop, frame rate, name filtering and bounds, and may raise
 * the four virtual events.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.PvrSequence.Abstractions {
    public abstract class AbstractPvrSequence : MonoBehaviour {
        /// <summary>
        /// Groups the options taken by the single-argument PlayFromUrl overload; being a struct, it
        /// is copied on each call.
        /// </summary>
        public struct Parameters {
            public string DescriptorUrl { get; set; }
            public string CacheBreaker { get; set; }
            public int Fps { get; set; }
            public bool Loop { get; set; }
            public bool StartFromRandomFrame { get; set; }
        }

        public abstract int Fps { get; set; }

        public abstract string FilterNameContains { get; set; }

        public virtual event Action OnPlayStart;
        public virtual event Action OnFrameProcessed;
        public virtual event Action<string> OnErrorReceived;
        public virtual event Action OnLoopPointReached;

        public abstract Rect GetLocalBounds();

        public abstract Rect GetLocalBoundsMedian();

        /// <summary>
        /// Empty, so an override calling base.Awake gets no extra behaviour here.
        /// </summary>
        protected virtual void Awake() { }

        public abstract void PlayFromUrl(string descriptorUrl, int fps);

        public abstract void PlayFromUrl(string descriptorUrl, int fps, bool loop);

        public abstract void PlayFromUrl(Parameters parameters);

        public abstract void Stop();
    }
}
