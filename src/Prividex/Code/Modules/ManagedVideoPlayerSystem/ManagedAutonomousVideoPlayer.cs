/*
 * Shows one video from a URL in a RawImage, keeping the image transparent until the first decoded
 * frame arrives. Run configures the VideoPlayer once and hooks its events. Play, and OnEnable
 * while playback is still wanted, send an unprepared player to the shared ManagedVideoPlayerQueue.
 * When preparation completes, a RenderTexture sized to the video is built and Play runs again,
 * this time on a prepared player. The shouldBePlaying flag carries the caller's intent across
 * queue waits, disabling and destruction.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Prividex.Code.Modules.ManagedVideoPlayerSystem
{
    internal class ManagedAutonomousVideoPlayer : ConvergedMonoBehaviour, IManagedAutonomousVideoPlayer,
        IManagedVideoPlayerCommons, IInternalManagedVideoPlayer
    {
        public event Action OnErrorReceived;

        public event Action OnPlayStart;

        public event Action OnLoopPointReached;

        [SerializeField]
        private VideoPlayer videoPlayer;

        [SerializeField]
        private RawImage targetImage;

        private ManagedVideoPlayerQueue queue;

        /// <summary>
        /// Set by Play and cleared by Pause, Stop and OnDestroy; prepareCompleted and OnEnable read
        /// it, so a Pause issued while the player waits in the queue keeps the video from starting.
        /// </summary>
        private bool shouldBePlaying;

        /// <summary>
        /// Makes Run's setup happen once, so event handlers are never subscribed twice.
        /// </summary>
        private bool isRunning;

        private RenderTexture renderTexture;

        /// <summary>
        /// Unity's overloaded comparison makes `this != null` false after destruction, so this
        /// yields null instead of touching gameObject on a dead component.
        /// </summary>
        public GameObject GameObject => this != null ? gameObject : null;

        public string ErrorMessage { get; private set; }

        public bool IsDestroyed { get; private set; }

        public bool IsPlaying => VideoPlayerItself.isPlaying;

        public bool IsPaused => VideoPlayerItself.isPaused;

        public bool IsPrepared => VideoPlayerItself.isPrepared;

        public string Url { get; private set; }

        public VideoPlayer VideoPlayerItself { get; private set; }

        public void Run(string url, bool looping)
        {
            base.Run();

            // A second call returns here after base.Run, leaving the first url and looping value
            // in place.
            if (isRunning)
            {
                return;
            }

            isRunning = true;

            Url = url;

            // The color is saved before clearing so the first-frame handler can restore it.
            var originalImageColor = targetImage.color;
            targetImage.color = Color.clear;

            // Run must come before Play, Pause or Stop, since queue and VideoPlayerItself stay
            // null until here.
            queue = Convergence.Ask<ManagedVideoPlayerQueue>();

            VideoPlayerItself = videoPlayer;
            VideoPlayerItself.loopPointReached += _ => { OnLoopPointReached?.Invoke(); };
            VideoPlayerItself.source = VideoSource.Url;
            VideoPlayerItself.renderMode = VideoRenderMode.RenderTexture;
            VideoPlayerItself.isLooping = looping;
            VideoPlayerItself.url = url;
            VideoPlayerItself.errorReceived += (source, message) =>
            {
                ErrorMessage = message;
                OnErrorReceived?.Invoke();
            };
            // Fired after the queue calls VideoPlayer.Prepare; it does nothing if the component
            // was destroyed or Pause or Stop cleared the intent while it waited.
            VideoPlayerItself.prepareCompleted += _ =>
            {
                if (IsDestroyed)
                {
                    return;
                }

                if (!shouldBePlaying)
                {
                    return;
                }

                VideoPlayerItself.sendFrameReadyEvents = true;
                VideoPlayer.FrameReadyEventHandler onFrameReady = null;
                // Treats frame 0 or 1 as the first frame, e.g. frameNumber 2 returns at once. It
                // unsubscribes itself so later frames never restore the color or raise OnPlayStart
                // again.
                onFrameReady = (x, frameNumber) =>
                {
                    const int FIRST_FRAME_INDEX = 1;
                    var isFrameFirst = frameNumber <= FIRST_FRAME_INDEX;
                    if (!isFrameFirst)
                    {
                        return;
                    }

                    VideoPlayerItself.frameReady -= onFrameReady;
                    targetImage.color = originalImageColor;
                    OnPlayStart?.Invoke();
                };
                VideoPlayerItself.frameReady += onFrameReady;
                // A texture left by an earlier preparation is released and destroyed before its
                // replacement is made.
                if (renderTexture != null)
                {
                    renderTexture.Release();
                    Destroy(renderTexture);
                }

                // Sized from the video's pixel dimensions with no depth buffer; SetNativeSize then
                // gives the RawImage the same size, e.g. 1280x720.
                renderTexture =
                    new RenderTexture((int)VideoPlayerItself.width, (int)VideoPlayerItself.height, 0);
                VideoPlayerItself.targetTexture = renderTexture;
                targetImage.texture = renderTexture;
                targetImage.SetNativeSize();
                // IsPrepared is now true, so Play calls VideoPlayer.Play directly instead of
                // queueing again.
                Play();
            };
        }

        /// <summary>
        /// Unity also calls this on instantiation before Run; shouldBePlaying is still false then,
        /// so it returns before using the null VideoPlayerItself.
        /// </summary>
        private void OnEnable()
        {
            if (IsDestroyed)
            {
                return;
            }

            if (!shouldBePlaying)
            {
                return;
            }

            if (IsPrepared)
            {
                VideoPlayerItself.Play();
            }
            else
            {
                Prepare();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Frees the GPU memory of the texture this component created.
            if (renderTexture != null)
            {
                renderTexture.DiscardContents();
                renderTexture.Release();
                Destroy(renderTexture);
                renderTexture = null;
            }

            // These flags make a later prepareCompleted, OnEnable and the queue skip this player.
            shouldBePlaying = false;
            IsDestroyed = true;
        }

        private void Prepare()
        {
            queue.Prepare(this);
        }

        /// <summary>
        /// Returns early if already playing, otherwise records intent and plays or queues
        /// preparation.
        /// </summary>
        public void Play()
        {
            if (IsPlaying)
            {
                return;
            }

            shouldBePlaying = true;

            if (IsPrepared)
            {
                VideoPlayerItself.Play();
            }
            else
            {
                Prepare();
            }
        }

        public void Pause()
        {
            shouldBePlaying = false;
            VideoPlayerItself.Pause();
        }

        public void Stop()
        {
            shouldBePlaying = false;
            VideoPlayerItself.Stop();
        }

        public bool IsLooping
        {
            get => VideoPlayerItself.isLooping;
            set => VideoPlayerItself.isLooping = value;
        }

        public float PlaybackSpeed
        {
            get => VideoPlayerItself.playbackSpeed;
            set => VideoPlayerItself.playbackSpeed = value;
        }

        /// <summary>
        /// Guarded so a call on an already destroyed component does nothing; destroying the
        /// GameObject runs OnDestroy above.
        /// </summary>
        public void DestroySelf()
        {
            if (this != null && gameObject != null)
            {
                Destroy(gameObject);
            }
        }
    }
}
