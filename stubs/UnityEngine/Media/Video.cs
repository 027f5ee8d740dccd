// Stand-in for UnityEngine.Video: VideoPlayer keeps its source and state; nothing is decoded or shown. Prepare and
// Play fire prepareCompleted and started at once; the clip has no length, so its end (loopPointReached) comes on the next frame.

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip = 0, Url = 1 }
    public enum VideoRenderMode { CameraFarPlane = 0, CameraNearPlane = 1, RenderTexture = 2, MaterialOverride = 3, APIOnly = 4 }

    public class VideoClip : Object
    {
        public uint width { get; set; }
        public uint height { get; set; }
    }

    public sealed class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        private bool playing, paused, endPending;

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public float playbackSpeed { get; set; } = 1f;
        public bool isPrepared { get; private set; }
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public Texture texture => targetTexture;
        /// <summary>
        /// With a URL source, width and height stay 0 here because they come only from the clip;
        /// Unity reports the prepared video's own size whatever the source.
        /// </summary>
        public uint width => clip?.width ?? 0;
        public uint height => clip?.height ?? 0;

        public void Prepare()
        {
            if (isPrepared) return;
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            if (playing && !paused) return;
            Prepare();
            var resumed = paused;
            playing = true; paused = false;
            if (!resumed) started?.Invoke(this);
            if (endPending) return;
            endPending = true;
            Engine.EngineLoop.frameStartActions.Add(ReachEnd);
        }

        private void ReachEnd()
        {
            Engine.EngineLoop.frameStartActions.Remove(ReachEnd);
            endPending = false;
            if (!playing || paused || !this) return;
            if (!isLooping) playing = false;
            loopPointReached?.Invoke(this);
        }

        public void Pause() { if (playing) paused = true; }
        public void Stop() { playing = false; paused = false; isPrepared = false; }
    }
}
