/*
 * Plays one ability effect as an image sequence on a RawImage and removes its GameObject when the
 * effect ends or fails. Setup must run first: it places the object, hides the image and starts
 * playback from a JSON descriptor. When playback starts, many-frames effects simply become
 * visible, while other effects run a timed fade-in, hold and fade-out cycle through the tweener.
 * OnDestroy marks the capsule as destroyed and stops the tweens and playback, and each callback
 * checks that flag so that late events do nothing.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
    using System;
    using Prividex.Code.Common.Data.Battle;
    using Prividex.Code.Common.Interfaces.Battle;
    using Prividex.Code.Modules.CacheBreaking.Abstractions;
    using Prividex.Code.Modules.PvrSequence.Abstractions;
    using Prividex.Code.Modules.Tweener.Abstractions;
    using UnityEngine;
    using UnityEngine.UI;


    internal class BattleAbilityEffectCapsule : MonoBehaviour, IBattleAbilityEffectCapsule
    {
        [SerializeField] private GameObject pvrSequenceGameObject;
        [SerializeField] private int        nominalFps;

        [SerializeField] private RawImage image;

        /// <summary>
        /// Length of one fade cycle in seconds; the two parts below are fractions of it.
        /// </summary>
        [SerializeField]                private float oneFrameModeDurationSeconds;
        [SerializeField] [Range(0f, 1f)] private float oneFrameModeFadeInDurationPart;
        [SerializeField] [Range(0f, 1f)] private float oneFrameModeFadeOutDurationPart;

        private AbstractPvrSequence pvrSequence;

        /// <summary>
        /// Captured in Setup before the image is cleared, and used as the visible colour.
        /// </summary>
        private Color originalColor;

        private ITweener tweener;

        private ITween fadeInTween;

        private AbilityEffectData abilityEffectData;

        private ITween fadeOutTween;

        private ITween intermissionTween;

        private bool loopAfterFinish;
        private bool isDestroyed;

        public string Error { get; private set; }

        public event Action OnError;

        internal void Setup(IBattleAbilitiesPathsProvider paths, ICacheBreakersProvider cacheBreakers, AbilityEffectData abilityEffectData, bool loopAfterFinish, ITweener tweener)
        {
            this.loopAfterFinish    = loopAfterFinish;
            this.tweener            = tweener;
            this.abilityEffectData  = abilityEffectData;

            this.originalColor = image.color;
            image.color        = Color.clear;

            pvrSequence         =  pvrSequenceGameObject.GetComponent<AbstractPvrSequence>();
            pvrSequence.OnErrorReceived += HandleError;
            // A non-looping many-frames effect ends at its loop point; a non-looping fade effect
            // ends when its fade-out completes.
            if (!loopAfterFinish && abilityEffectData.ManyFramesMode)
            {
                pvrSequence.OnLoopPointReached += this.DestroySelf;
            }

            Transform t = transform;
            t.localPosition    = abilityEffectData.Position;
            t.localEulerAngles = abilityEffectData.EulerAngles;
            t.localScale       = abilityEffectData.Scale;

            pvrSequence.OnPlayStart += this.HandlePlayStart;
            // Speed scales the nominal rate and the cast truncates; for example, 30 fps at speed
            // 1.5 gives 45, and at 0.55 gives 16.
            pvrSequence.PlayFromUrl(new AbstractPvrSequence.Parameters
            {
                DescriptorUrl      = paths.GetPathToAbilitiesEffectsDirectory() + abilityEffectData.FileName + ".json",
                Loop               = loopAfterFinish,
                Fps                = (int)(this.nominalFps * abilityEffectData.Speed),
                StartFromRandomFrame = false,
                CacheBreaker = cacheBreakers.GetAbieffectCacheBreaker(abilityEffectData.FileName)
            });
        }

        private void HandlePlayStart()
        {
            if (isDestroyed)
            {
                return;
            }

            // Only the first play start is handled.
            pvrSequence.OnPlayStart -= this.HandlePlayStart;

            if (abilityEffectData.ManyFramesMode)
            {
                image.color = this.originalColor;
            }
            else
            {
                this.PerformFadeSequence();
            }
        }

        private void PerformFadeSequence()
        {
            if (isDestroyed)
            {
                return;
            }

            image.color = Color.clear;

            // With a 2 s duration and both parts at 0.25, the fade-in lasts 0.5 s and the fade-out
            // runs from 1.5 s to 2 s.
            this.fadeInTween = this.tweener.TweenGraphicColorTo(image, this.originalColor, this.oneFrameModeDurationSeconds * this.oneFrameModeFadeInDurationPart);
            this.fadeInTween.OnComplete(() =>
            {
                this.fadeInTween = null;
            });

            intermissionTween = this.tweener.DelayedCall(this.oneFrameModeDurationSeconds * (1f - this.oneFrameModeFadeOutDurationPart), () =>
            {
                // If the parts sum above 1, the fade-out begins before the fade-in ends, so the
                // fade-in is stopped first.
                this.fadeInTween?.Kill();
                this.fadeInTween = null;

                this.intermissionTween = null;

                this.fadeOutTween = this.tweener.TweenGraphicColorTo(image, Color.clear, this.oneFrameModeDurationSeconds * this.oneFrameModeFadeOutDurationPart);

                // Looping restarts the cycle from a cleared image; otherwise the capsule destroys
                // itself once it has faded out.
                if (this.loopAfterFinish)
                {
                    this.fadeOutTween.OnComplete(() =>
                    {
                        this.fadeOutTween = null;

                        this.PerformFadeSequence();
                    });
                }
                else
                {
                    this.fadeOutTween.OnComplete(DestroySelf);
                }
            });
        }

        private void HandleError(string error)
        {
            if (isDestroyed)
            {
                return;
            }

            this.pvrSequence.OnErrorReceived -= this.HandleError;

            this.Error = error;
            // Raised before destruction, so listeners can read Error while the object still
            // exists.
            OnError?.Invoke();

            Destroy(gameObject);
        }

        public void UpdateParameters(Vector3 position, Vector3 scale, Vector3 eulerAngles, float speed)
        {
            if (isDestroyed)
            {
                return;
            }

            Transform t = transform;
            t.localPosition    = position;
            t.localEulerAngles = eulerAngles;
            t.localScale       = scale;

            int fps = (int) (this.nominalFps * speed);
            // Assigned only when the truncated value actually changes.
            if (this.pvrSequence.Fps != fps)
            {
                this.pvrSequence.Fps = fps;
            }
        }

        public void DestroySelf()
        {
            if (isDestroyed)
            {
                return;
            }
            this.pvrSequence.OnLoopPointReached -= this.DestroySelf;
            Destroy(this.gameObject);
        }

        private void OnDestroy()
        {
            // Set first so that any callback arriving during teardown returns early.
            this.isDestroyed = true;
            this.fadeInTween?.Kill();
            this.intermissionTween?.Kill();
            this.fadeOutTween?.Kill();

            this.pvrSequence?.Stop();
        }
    }
}
