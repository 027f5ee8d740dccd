/*
 * Wraps the DOTween animation library behind the ITweener and ITween abstractions so callers never
 * touch DOTween types directly. TweenerProxy is a scene component that registers itself with a
 * serialized convergence object in Awake, sets global DOTween options, and exposes builder methods
 * for images, canvas groups, materials, sprite renderers, UI graphics, transforms and arbitrary
 * getter/setter pairs. Each builder creates a DOTween tween, often chaining delay, easing and a
 * completion callback, and returns it wrapped in a TweenProxy. TweenProxy forwards control calls
 * such as kill, complete, loops and callbacks to the wrapped tween. Both classes map TweenerEasing
 * to DOTween's Ease through identical switch tables.
 */
using System;
using com.rensavik.Unity.Convergence.Abstractions;
using DG.Tweening;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using Ease = DG.Tweening.Ease;

namespace Prividex.Code.Modules.Tweener
{
    public class TweenerProxy : MonoBehaviour, ITweener
    {
        /// <summary>
        /// Must be assigned in the inspector: Awake registers this component with it and OnDestroy
        /// unregisters it, so other code can reach the tweener through it.
        /// </summary>
        [SerializeField]
        AbstractConvergence convergence;

        void Awake()
        {
            convergence.Register(this);

            // Recycling is turned off, so a tween that has been killed is not reused for another
            // animation, and a TweenProxy still holding it cannot end up driving an unrelated
            // tween. Safe mode is turned on.
            DOTween.Init(false, true, LogBehaviour.Default);

            // Tweens created after this line that never call SetEase, such as the fill amount,
            // canvas group and getter/setter tweens below, animate at constant speed.
            DOTween.defaultEaseType = Ease.Linear;
        }

        void OnDestroy()
        {
            convergence?.Unregister(this);
        }

        /// <summary>
        /// Animates Image.fillAmount, which Unity keeps between 0 and 1, so end values are expected
        /// in that range.
        /// </summary>
        public ITween TweenFillAmountOfImage(Image image, float endValue, float duration) =>
            new TweenProxy(image.DOFillAmount(endValue, duration));

        /// <summary>
        /// The caller's TweenerGetter and TweenerSetter are wrapped in lambdas because C# cannot
        /// convert one delegate type directly into DOTween's getter and setter delegate types. The
        /// compiler picks this overload or the float and int ones below from the getter's value
        /// type.
        /// </summary>
        public ITween TweenAnythingTo(TweenerGetter<Vector3> getter, TweenerSetter<Vector3> setter,
            Vector3 endValue, float durationSeconds)
        {
            return new TweenProxy(DOTween.To(() => getter(), newValue => setter(newValue), endValue,
                durationSeconds));
        }

        public ITween TweenAnythingTo(TweenerGetter<float> getter, TweenerSetter<float> setter, float endValue,
            float durationSeconds)
        {
            return new TweenProxy(DOTween.To(() => getter(), newValue => setter(newValue), endValue,
                durationSeconds));
        }

        public ITween TweenAnythingTo(TweenerGetter<int> getter, TweenerSetter<int> setter, int endValue,
            float durationSeconds)
        {
            return new TweenProxy(DOTween.To(() => getter(), newValue => setter(newValue), endValue,
                durationSeconds));
        }

        /// <summary>
        /// DOFade drives CanvasGroup.alpha, which fades every graphic under that group together.
        /// </summary>
        public ITween TweenCanvasGroupAlphaTo(CanvasGroup canvasGroup, float endValue, float durationSeconds)
        {
            return new TweenProxy(canvasGroup.DOFade(endValue, durationSeconds));
        }

        /// <summary>
        /// The tween waits delaySeconds before it starts, so with a delay of 0.5 and a duration of
        /// 1 the material reaches the colour 1.5 seconds after the call. The completion lambda uses
        /// ?.Invoke, so passing no onComplete is allowed. A later TweenProxy.OnComplete call
        /// replaces this callback, because DOTween keeps only one completion callback per tween.
        /// </summary>
        public ITween TweenMaterialColorTo(Material material, Color color, float durationSeconds,
            float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null)
        {
            return new TweenProxy(material
                .DOColor(color, durationSeconds)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        public ITween TweenSpriteRendererColorTo(SpriteRenderer spriteRenderer, Color color, float durationSeconds,
            float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null)
        {
            return new TweenProxy(spriteRenderer
                .DOColor(color, durationSeconds)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        public ITween TweenGraphicColorTo(Graphic graphic, Color color, float durationSeconds, float delaySeconds = 0,
            TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null)
        {
            return new TweenProxy(graphic
                .DOColor(color, durationSeconds)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        /// <summary>
        /// Moves the transform in its parent's space; TweenTransformPositionTo below moves it in
        /// world space instead.
        /// </summary>
        public ITween TweenTransformLocalPositionTo(Transform transformToTween, Vector3 targetPosition,
            float durationSeconds, float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset,
            Action onComplete = null)
        {
            return new TweenProxy(transformToTween
                .DOLocalMove(targetPosition, durationSeconds)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        public ITween TweenTransformPositionTo(Transform transformToTween, Vector3 targetPosition,
            float durationSeconds,
            float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null)
        {
            return new TweenProxy(transformToTween
                .DOMove(targetPosition, durationSeconds)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        public ITween TweenTransformScaleTo(Transform transformToTween, Vector3 targetScale, float durationSeconds,
            float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null)
        {
            return new TweenProxy(transformToTween
                .DOScale(targetScale, durationSeconds)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        /// <summary>
        /// endValue is read as local Euler angles. FastBeyond360 lets the rotation go past a full
        /// turn, so an end value of (0, 0, 720) spins the object twice instead of treating it as 0
        /// and leaving it still.
        /// </summary>
        public ITween TweenTransformRotateTo(Transform transformToTween, Vector3 endValue, float durationSeconds,
            float delaySeconds = 0, TweenerEasing easing = TweenerEasing.Unset, Action onComplete = null)
        {
            return new TweenProxy(transformToTween
                .DOLocalRotate(endValue, durationSeconds, RotateMode.FastBeyond360)
                .SetDelay(delaySeconds)
                .SetEase(ConvertEasingEnums(easing))
                .OnComplete(() => onComplete?.Invoke()));
        }

        /// <summary>
        /// Stops every tween whose target is the given object. With complete set to true, those
        /// tweens first jump to their end values.
        /// </summary>
        public void KillTweensOf(UnityEngine.Object target, bool complete = false) => DOTween.Kill(target, complete);

        /// <summary>
        /// Translates the module's easing enum one to one into DOTween's Ease. A TweenerEasing
        /// value with no case throws, so a new enum member needs a case here and in the identical
        /// table in TweenProxy.
        /// </summary>
        private static Ease ConvertEasingEnums(TweenerEasing easing)
        {
            switch (easing)
            {
                case TweenerEasing.Unset:
                    return Ease.Unset;
                case TweenerEasing.Linear:
                    return Ease.Linear;
                case TweenerEasing.InQuad:
                    return Ease.InQuad;
                case TweenerEasing.OutQuad:
                    return Ease.OutQuad;
                case TweenerEasing.InElastic:
                    return Ease.InElastic;
                case TweenerEasing.OutElastic:
                    return Ease.OutElastic;
                case TweenerEasing.InBounce:
                    return Ease.InBounce;
                case TweenerEasing.OutBounce:
                    return Ease.OutBounce;
                case TweenerEasing.InOutQuad:
                    return Ease.InOutQuad;
                case TweenerEasing.InCubic:
                    return Ease.InCubic;
                case TweenerEasing.OutCubic:
                    return Ease.OutCubic;
                case TweenerEasing.InOutCubic:
                    return Ease.InOutCubic;
                case TweenerEasing.InOutQuart:
                    return Ease.InOutQuart;
                case TweenerEasing.InOutExpo:
                    return Ease.InOutExpo;
                case TweenerEasing.OutSine:
                    return Ease.OutSine;
                case TweenerEasing.OutExpo:
                    return Ease.OutExpo;
                case TweenerEasing.InSine:
                    return Ease.InSine;
                default:
                    throw new ArgumentOutOfRangeException(nameof(easing), easing, null);
            }
        }

        /// <summary>
        /// The returned tween only waits delaySeconds and then invokes the callback. Unlike the
        /// builders above, the callback is called directly, so a null callback throws when the
        /// delay ends rather than being skipped.
        /// </summary>
        public ITween DelayedCall(float delaySeconds, Action callback) =>
            new TweenProxy(DOVirtual.DelayedCall(delaySeconds, () => callback()));
    }

    /// <summary>
    /// A thin handle that hides DOTween's Tween from callers. Every member forwards straight to the
    /// single tween passed to the constructor.
    /// </summary>
    public class TweenProxy : ITween
    {
        /// <summary>
        /// Set once in the constructor and never replaced, so this handle always refers to the same
        /// DOTween tween.
        /// </summary>
        private readonly Tween realTween;

        public TweenProxy(Tween tween)
        {
            realTween = tween;
        }

        public void Kill() => realTween.Kill();

        public void Complete() => realTween.Complete();

        /// <summary>
        /// Replaces, rather than adds to, any completion callback already on the tween, including
        /// the onComplete given to a TweenerProxy builder.
        /// </summary>
        public void OnComplete(Action callback)
        {
            realTween.OnComplete(() => callback());
        }

        public void OnKill(Action callback)
        {
            realTween.OnKill(() => callback());
        }

        /// <summary>
        /// Uses the same mapping as TweenerProxy, so an unmapped easing value throws here as well.
        /// </summary>
        public void SetEase(TweenerEasing easing)
        {
            realTween.SetEase(ConvertEasingEnums(easing));
        }

        /// <summary>
        /// DOTween reads loop settings before the tween starts playing, so this must be called
        /// right after the tween is created. A value of -1 makes it loop forever.
        /// </summary>
        public void SetLoops(int loops) => realTween.SetLoops(loops);

        /// <summary>
        /// Runs at the end of every loop cycle, whereas the callback set through OnComplete runs
        /// only after the last cycle.
        /// </summary>
        public void OnStepComplete(Action callback)
        {
            realTween.OnStepComplete(() => callback());
        }

        /// <summary>
        /// A copy of TweenerProxy's easing table. Both copies must list the same cases, or the same
        /// TweenerEasing value would convert in one class and throw in the other.
        /// </summary>
        private static Ease ConvertEasingEnums(TweenerEasing easing)
        {
            switch (easing)
            {
                case TweenerEasing.Unset:
                    return Ease.Unset;
                case TweenerEasing.Linear:
                    return Ease.Linear;
                case TweenerEasing.InQuad:
                    return Ease.InQuad;
                case TweenerEasing.OutQuad:
                    return Ease.OutQuad;
                case TweenerEasing.InElastic:
                    return Ease.InElastic;
                case TweenerEasing.OutElastic:
                    return Ease.OutElastic;
                case TweenerEasing.InBounce:
                    return Ease.InBounce;
                case TweenerEasing.OutBounce:
                    return Ease.OutBounce;
                case TweenerEasing.InOutQuad:
                    return Ease.InOutQuad;
                case TweenerEasing.InCubic:
                    return Ease.InCubic;
                case TweenerEasing.OutCubic:
                    return Ease.OutCubic;
                case TweenerEasing.InOutCubic:
                    return Ease.InOutCubic;
                case TweenerEasing.InOutQuart:
                    return Ease.InOutQuart;
                case TweenerEasing.InOutExpo:
                    return Ease.InOutExpo;
                case TweenerEasing.OutSine:
                    return Ease.OutSine;
                case TweenerEasing.OutExpo:
                    return Ease.OutExpo;
                case TweenerEasing.InSine:
                    return Ease.InSine;
                default:
                    throw new ArgumentOutOfRangeException(nameof(easing), easing, null);
            }
        }
    }
}
