/*
 * Wraps a VideoPlayer on the same GameObject and leaves output setup to the caller, who sets
 * source, URL or clip, render mode and target texture through the properties. Run forwards the
 * VideoPlayer's events as plain Actions and adds an auto-play handler on preparation. Play and the
 * public Prepare send unprepared players through the shared ManagedVideoPlayerQueue. Once
 * prepared, the player plays only if Play was requested.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.ManagedVideoPlayerSystem;
using UnityEngine;
using UnityEngine.Video;

namespace Prividex.Code.Modules.ManagedVideoPlayerSystem
{
    /// <summary>
    /// Guarantees that GetComponent in Run finds a VideoPlayer.
    /// </summary>
    [RequireComponent(typeof(VideoPlayer))]
    internal class ManagedManualVideoPlayer : ConvergedMonoBehaviour, IManagedManualVideoPlayer,
        IManagedVideoPlayerCommons, IInternalManagedVideoPlayer
    {
        public event Action OnPrepareComplete;

        public event Action OnErrorReceived;

        public event Action OnLoopPointReached;

        public event Action OnStarted;

        public string ErrorMessage { get; private set; }

        public GameObject GameObject => this != null ? gameObject : null;

        public bool IsDestroyed { get; private set; }

        private ManagedVideoPlayerQueue queue;

        /// <summary>
        /// Set by Play and cleared by Pause, Stop and OnDestroy; it decides whether completing
        /// preparation or re-enabling starts playback.
        /// </summary>
        private bool shouldBePlaying;

        private bool isRunning;

        public bool IsPlaying => VideoPlayerItself.isPlaying;

        public bool IsPaused => VideoPlayerItself.isPaused;

        public uint Width => VideoPlayerItself.width;

        public uint Height => VideoPlayerItself.height;

        public Texture Texture => VideoPlayerItself.texture;

        public bool IsPrepared => VideoPlayerItself.isPrepared;

        public VideoPlayer VideoPlayerItself { get; private set; }

        /// <summary>
        /// Runs its setup once; a repeated call only reaches base.Run. Must precede every other
        /// member, which all read VideoPlayerItself.
        /// </summary>
        public override void Run()
        {
            base.Run();

            if (isRunning)
            {
                return;
            }

            isRunning = true;

            queue = Convergence.Ask<ManagedVideoPlayerQueue>();

            VideoPlayerItself = GetComponent<VideoPlayer>();
            // Subscribed before the auto-play handler below, so OnPrepareComplete listeners run
            // before Play is called on completion.
            VideoPlayerItself.prepareCompleted += _ => { OnPrepareComplete?.Invoke(); };
            VideoPlayerItself.started += _ => { OnStarted?.Invoke(); };
            VideoPlayerItself.loopPointReached += _ => { OnLoopPointReached?.Invoke(); };
            VideoPlayerItself.errorReceived += (source, message) =>
            {
                ErrorMessage = message;
                OnErrorReceived?.Invoke();
            };
            // Skips playback when the component is destroyed or when only Prepare, not Play, was
            // requested.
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

                // The player is prepared now, so Play calls VideoPlayer.Play directly.
                Play();
            };
        }

        /// <summary>
        /// Also runs on instantiation before Run; shouldBePlaying is false then, so it returns
        /// before VideoPlayerItself is used.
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
            shouldBePlaying = false;
            IsDestroyed = true;
        }

        /// <summary>
        /// Prepares without recording intent, so OnPrepareComplete fires but nothing starts. The
        /// queue ignores a player already waiting and logs an error if it is prepared.
        /// </summary>
        public void Prepare()
        {
            queue.Prepare(this);
        }

        /// <summary>
        /// Source settings should be in place before Prepare or Play, because the queue prepares
        /// whatever is set when the player's turn comes.
        /// </summary>
        public VideoSource Source
        {
            set => VideoPlayerItself.source = value;
        }

        public string Url
        {
            get => VideoPlayerItself.url;
            set => VideoPlayerItself.url = value;
        }

        public VideoClip Clip
        {
            set => VideoPlayerItself.clip = value;
        }

        public VideoRenderMode RenderMode
        {
            set => VideoPlayerItself.renderMode = value;
        }

        public RenderTexture TargetTexture
        {
            get => VideoPlayerItself.targetTexture;
            set => VideoPlayerItself.targetTexture = value;
        }

        public bool WaitForFirstFrame
        {
            get => VideoPlayerItself.waitForFirstFrame;
            set => VideoPlayerItself.waitForFirstFrame = value;
        }

        public bool PlayOnAwake
        {
            get => VideoPlayerItself.playOnAwake;
            set => VideoPlayerItself.playOnAwake = value;
        }

        /// <summary>
        /// Unlike the autonomous player this has no IsPlaying check, so a prepared player receives
        /// VideoPlayer.Play on every call.
        /// </summary>
        public void Play()
        {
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
        /// Does nothing if already destroyed; destroying the GameObject triggers OnDestroy.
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
