/*
 * The tweening API the rest of the code uses, kept apart from any concrete tween library. Each
 * tween call returns an ITween handle, and the caller uses it to kill, complete, chain callbacks,
 * set easing or set loops. Optional arguments default to no delay, TweenerEasing.Unset and no
 * completion callback. The getter/setter overloads can animate any value.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces
{
    public interface ITweener
    {
        // Image
        ITween TweenFillAmountOfImage(Image image, float endValue, float duration);

        // Anything
        ITween TweenAnythingTo(TweenerGetter<float> getter, TweenerSetter<float> setter, float endValue, float durationSeconds);
        /// <summary>
        /// The int overload works the same way as the float one, so the setter receives only
        /// whole-number steps.
        /// </summary>
        ITween TweenAnythingTo(TweenerGetter<int> getter, TweenerSetter<int> setter, int endValue, float durationSeconds);

        // Canvas Group
        ITween TweenCanvasGroupAlphaTo(CanvasGroup canvasGroup, float endValue, float durationSeconds);

        // Material
        ITween TweenMaterialColorTo(Material material, Color color, float durationSeconds, float delaySeconds = 0f,
            TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null);

        // Sprite Renderer
        ITween TweenSpriteRendererColorTo(SpriteRenderer spriteRenderer, Color color, float durationSeconds,
            float delaySeconds = 0f, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null);

        // Graphic
        ITween TweenGraphicColorTo(Graphic graphic, Color color, float durationSeconds,
            float delaySeconds = 0f, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null);

        // Components
        ITween TweenTransformPositionTo(Transform transformToTween, Vector3 targetPosition,
            float durationSeconds, float delaySeconds = 0f,
            TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null);
        ITween TweenTransformLocalPositionTo(Transform transformToTween, Vector3 targetPosition,
            float durationSeconds, float delaySeconds = 0f,
            TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null);
        ITween TweenTransformScaleTo(Transform transformToTween, Vector3 targetScale,
            float durationSeconds, float delaySeconds = 0f,
            TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null);

        // General
        void KillTweensOf(UnityEngine.Object target, bool complete = false);
        /// <summary>
        /// Returns an ITween, so a pending callback can be killed like any other tween.
        /// </summary>
        ITween DelayedCall(float delaySeconds, Action callback);
    }

    /// <summary>
    /// Each tween method returns this handle, so callbacks and settings are added after the tween
    /// is created.
    /// </summary>
    public interface ITween
    {
        void Kill();
        void Complete();
        void OnComplete(Action callback);
        void OnKill(Action callback);
        void SetEase(TweenerEasing easing);
        void SetLoops(int loops);

        /// <summary>
        /// This callback is separate from OnComplete, which is the one to use for a whole looped
        /// tween.
        /// </summary>
        void OnStepComplete(Action callback);
    }

    /// <summary>
    /// The out and in variance applies only to reference types, so it has no effect with the float
    /// and int used here.
    /// </summary>
    public delegate T TweenerGetter<out T>();
    public delegate void TweenerSetter<in T>(T newValue);
}
