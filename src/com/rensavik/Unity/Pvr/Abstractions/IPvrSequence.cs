using System;

namespace com.rensavik.Unity.Pvr.Abstractions
{
    /// <summary>
    /// A component that plays an image sequence described by a remote XML file.
    /// </summary>
    public interface IPvrSequence
    {
        event Action OnPlayStart;
        event Action<string> OnErrorReceived;
        event Action OnLoopPointReached;

        int Fps { get; set; }

        void PlayFromUrl(string xmlUrl, int fps, bool cache);
        void PlayFromUrl(string xmlUrl, int fps, bool cache, bool loop);
    }
}
