using System;
using UnityEngine;

namespace com.rensavik.Unity.Ktx2.Abstractions
{
    /// <summary>
    /// Contract for a component that plays an image sequence described by a remote XML file, with a
    /// frame rate, optional texture caching, looping and stop.
    /// </summary>
    public interface IKtx2Sequence
    {
        /// <summary>
        /// Raised when playback of a sequence starts.
        /// </summary>
        event Action OnPlayStart;
        /// <summary>
        /// Raised with a message string when loading or playback fails.
        /// </summary>
        event Action<string> OnErrorReceived;

        /// <summary>
        /// Raised when the sequence reaches its loop point.
        /// </summary>
        event Action OnLoopPointReached;

        /// <summary>
        /// Frame per second of the sequence.
        /// </summary>
        int Fps { get; set; }

        /// <summary>
        /// Play a sequence from a url. The sequence is parsed and played using the <see cref="fps"/> in <b>milliseconds</b>.
        /// </summary>
        /// <param name="xmlUrl">The url of a valid <b>sequence.xml</b></param>
        /// <param name="fps">The frame rate in milliseconds</param>
        /// <param name="cache"><see cref="false"/> will remove the textures from cache when material is destroyed</param>
        void PlayFromUrl(string xmlUrl, int fps, bool cache);

        /// <summary>
        /// Play a sequence from a url. The sequence is parsed and played using the <see cref="fps"/> in <b>milliseconds</b>.
        /// </summary>
        /// <param name="xmlUrl">The url of a valid <b>sequence.xml</b></param>
        /// <param name="fps">The frame rate in milliseconds</param>
        /// <param name="cache"><see cref="false"/> will remove the textures from cache when material is destroyed</param>
        void PlayFromUrl(string xmlUrl, int fps, bool cache, bool loop);

        /// <summary>
        /// Force stops the playback
        /// </summary>
        void Stop();
    }
}
