/*
 * Plays one ability effect from a sequence file through an IPvrSequence, shown on a RawImage
 * placed by the effect data. Setup hides the image, subscribes to the sequence's error, play-start
 * and (in some cases) loop-point events, then starts playback at nominalFps times the effect
 * speed. On play start, many-frames mode simply reveals the image, while one-frame mode runs a
 * timed fade-in, hold and fade-out cycle through the tweener. That cycle repeats when looping, or
 * otherwise ends with the capsule destroying itself. OnDestroy sets the isDestroyed flag that
 * every handler checks, kills any live tweens and stops the sequence.
 */
using com.rensavik.Unity.Pvr.Abstractions;
using Prividex.Code.Common.Data.Battle;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Tweener.Abstractions;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects
{
    class AbilityEffectCapsule : MonoBehaviour, IAbilityEffectCapsule
    {
        /// <summary>
        /// Object expected to carry the IPvrSequence component that Setup looks up.
        /// </summary>
        [SerializeField] GameObject pvrSequenceGameObject;
        /// <summary>
        /// Frame rate at speed 1; it is multiplied by the effect speed and truncated to an int.
        /// </summary>
        [SerializeField] int nominalFps;
        [SerializeField] RawImage image;
        /// <summary>
        /// Length of one fade cycle in one-frame mode. The two parts below are fractions of it: for
        /// example, 2 s with parts 0.25 and 0.25 gives a 0.5 s fade-in, and a fade-out that starts
        /// at 1.5 s and ends at 2 s.
        /// </summary>
        [SerializeField] float oneFrameModeDurationSeconds;
        [SerializeField, Range(0f, 1f)] float oneFrameModeFadeInDurationPart;
        [SerializeField, Range(0f, 1f)] float oneFrameModeFadeOutDurationPart;

        IPvrSequence pvrSequence;
        /// <summary>
        /// Image colour captured in Setup; it is the colour restored on play start and the target
        /// of each fade-in.
        /// </summary>
        Color originalColor;
        ITweener tweener;
        ITween fadeInTween;
        AbilityEffectData abilityEffectData;
        ITween fadeOutTween;
        ITween intermissionTween;
        /// <summary>
        /// isDestroyed is set only in OnDestroy; the handlers check it so callbacks arriving after
        /// destruction return early.
        /// </summary>
        bool loopAfterFinish, isDestroyed;

        /// <summary>
        /// Message from the sequence, set just before OnError is raised.
        /// </summary>
        public string Error { get; private set; }

        public event Action OnError;

        internal void Setup(IBattleAbilitiesPathsProvider paths, AbilityEffectData abilityEffectData, bool loopAfterFinish, ITweener tweener)
        {
            this.loopAfterFinish = loopAfterFinish;
            this.tweener = tweener;
            this.abilityEffectData = abilityEffectData;

            MyAssert.IsNotNull(image, "AbilityEffectCapsule, Setup, image");
            originalColor = image.color;
            // Kept clear until HandlePlayStart, so nothing is visible before playback begins.
            image.color = Color.clear;

            MyAssert.IsNotNull(pvrSequenceGameObject, "AbilityEffectCapsule, Setup, pvrSequenceGameObject");
            pvrSequence = pvrSequenceGameObject.GetComponent<IPvrSequence>();
            MyAssert.IsNotNull(pvrSequence, "AbilityEffectCapsule, Setup, pvrSequence");
			pvrSequence.OnErrorReceived += HandleError;

            // Only non-looping many-frames effects end on the sequence's loop point; one-frame
            // effects end through their fade-out tween instead.
            if (!loopAfterFinish && abilityEffectData.ManyFramesMode)
            {
                pvrSequence.OnLoopPointReached += DestroySelf;
            }
            
            var transform1 = transform;
            MyAssert.IsNotNull(transform1, "AbilityEffectCapsule, Setup, transform1");
            transform1.localPosition = abilityEffectData.Position;
            transform1.localEulerAngles = abilityEffectData.EulerAngles;
            transform1.localScale = abilityEffectData.Scale;

            MyAssert.IsNotNull(paths, "AbilityEffectCapsule, Setup, paths");
            MyAssert.IsNotNull(abilityEffectData, "AbilityEffectCapsule, Setup, abilityEffectData");
            pvrSequence.OnPlayStart += HandlePlayStart;
            // The URL is the effects directory plus FileName plus ".xml". The fps is truncated: 30
            // × 1.5 gives 45, while 30 × 0.33 = 9.9 gives 9.
            pvrSequence.PlayFromUrl(paths.GetPathToAbilitiesEffectsDirectory() + abilityEffectData.FileName + ".xml",
                (int)(nominalFps * abilityEffectData.Speed), false, loopAfterFinish);
        }

        void HandlePlayStart()
        {
            if (isDestroyed)
            {
                return;
            }

            MyAssert.IsNotNull(pvrSequence, "AbilityEffectCapsule, HandlePlayStart, pvrSequence");
            // Unsubscribed on first call, so this runs at most once per capsule even if the
            // sequence raises the event again.
            pvrSequence.OnPlayStart -= HandlePlayStart;
            
            MyAssert.IsNotNull(abilityEffectData, "AbilityEffectCapsule, HandlePlayStart, abilityEffectData");
            if (abilityEffectData.ManyFramesMode)
            {
                MyAssert.IsNotNull(image,  "AbilityEffectCapsule, HandlePlayStart, image");
                image.color = originalColor;
            }
            else
            {
                PerformFadeSequence();
            }
        }

        /// <summary>
        /// One fade cycle: fade in to originalColor, then at a fixed point fade out to clear, and
        /// then either restart or destroy the capsule.
        /// </summary>
        void PerformFadeSequence()
        {
            if (isDestroyed)
            {
                return;
            }
            
            MyAssert.IsNotNull(image, "AbilityEffectCapsule, HandlePlayStart, image");
            // Reset to clear so every looped cycle starts from invisible.
            image.color = Color.clear;
            MyAssert.IsNotNull(tweener, "AbilityEffectCapsule, HandlePlayStart, tweener");
            fadeInTween = tweener.TweenGraphicColorTo(image, originalColor,
                oneFrameModeDurationSeconds * oneFrameModeFadeInDurationPart);
            MyAssert.IsNotNull(fadeInTween, "AbilityEffectCapsule, HandlePlayStart, fadeInTween");
            // Clearing the reference keeps the intermission callback and OnDestroy from killing a
            // tween that has already finished.
            fadeInTween.OnComplete(() =>
            {
                fadeInTween = null;
            });
                    
            // The fade-out start is timed from the cycle start, independent of the fade-in. With
            // parts 0.8 and 0.5 of 2 s, the delay ends at 1.0 s and kills the 1.6 s fade-in
            // partway.
            intermissionTween = tweener.DelayedCall(
                oneFrameModeDurationSeconds * (1f - oneFrameModeFadeOutDurationPart), () =>
                {
                    fadeInTween?.Kill();
                    fadeInTween = null;
                    intermissionTween = null;
                    
                    MyAssert.IsNotNull(tweener, "AbilityEffectCapsule, HandlePlayStart, tweener 2");
                    fadeOutTween = tweener.TweenGraphicColorTo(image, Color.clear,
                        oneFrameModeDurationSeconds * oneFrameModeFadeOutDurationPart);

                    MyAssert.IsNotNull(abilityEffectData, "AbilityEffectCapsule, PerformFadeSequence, abilityEffectData");
                    // A looping capsule restarts the cycle when the fade-out completes; otherwise
                    // it destroys itself after its single cycle.
                    if (loopAfterFinish)
                    {
                        MyAssert.IsNotNull(fadeOutTween, "AbilityEffectCapsule, PerformFadeSequence, fadeOutTween");
                        fadeOutTween.OnComplete(() =>
                        {
                            fadeOutTween = null;
                            PerformFadeSequence();
                        });
                    }
                    else
                    {
                        fadeOutTween.OnComplete(DestroySelf);
                    }
                });
        }

#region error
        /// <summary>
        /// An error ends the capsule at once, calling Destroy directly rather than going through
        /// DestroySelf.
        /// </summary>
        void HandleError(string error)
        {
            if (isDestroyed)
            {
                return;
            }    
        
            MyAssert.IsNotNull(pvrSequence, "AbilityEffectCapsule, HandleError, pvrSequence");
            pvrSequence.OnErrorReceived -= HandleError;

            Error = error;
            // Error is assigned before invoking, so subscribers can read it from the handler.
            OnError?.Invoke();

            MyAssert.IsNotNull(gameObject, "AbilityEffectCapsule, HandleError, gameObject");
            Destroy(gameObject);
        }
#endregion

        /// <summary>
        /// Retargets a running effect; the sequence fps is written only when the truncated value
        /// differs from the current one.
        /// </summary>
        public void UpdateParameters(Vector3 position, Vector3 scale, Vector3 eulerAngles, float speed)
        {
            if (isDestroyed)
            {
                return;
            }
        
            var transform1 = transform;
            MyAssert.IsNotNull(transform1, "AbilityEffectCapsule, UpdateParameters, transform1");
            transform1.localPosition = position;
            transform1.localEulerAngles = eulerAngles;
            transform1.localScale = scale;
            
            var fps = (int)(nominalFps * speed);
            MyAssert.IsNotNull(pvrSequence, "AbilityEffectCapsule, UpdateParameters, pvrSequence");
            if (pvrSequence.Fps != fps)
            {
                pvrSequence.Fps = fps;
            }
        }

        /// <summary>
        /// Reached from OnLoopPointReached, from the fade-out completion, or from outside; the
        /// isDestroyed check makes repeated calls do nothing.
        /// </summary>
        public void DestroySelf()
        {
            if (!isDestroyed)
            {
                MyAssert.IsNotNull(pvrSequence, "AbilityEffectCapsule, DestroySelf, pvrSequence");
                pvrSequence.OnLoopPointReached -= DestroySelf;
                MyAssert.IsNotNull(gameObject, "AbilityEffectCapsule, DestroySelf, gameObject");
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// The flag is set first so any handler reached later returns early. Each of the three
        /// tweens may or may not be live, hence the null-conditional kills.
        /// </summary>
        void OnDestroy()
        {
            isDestroyed = true;

            fadeInTween?.Kill();
            intermissionTween?.Kill();
            fadeOutTween?.Kill();
            pvrSequence?.Stop();
        }
    }
}
