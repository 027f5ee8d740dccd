/*
 * Offers tweening of UI images, canvas groups, materials, sprite renderers, graphics, transforms
 * and arbitrary float or int values by building DOTween tweens and handing each back wrapped in a
 * TweenProxy, so callers only see ITween. Awake sets the DOTween defaults, so it has to run before
 * any tween is made. Methods that take a TweenerEasing chain delay, ease and an optional
 * completion action onto the tween before wrapping it. They turn that easing into a DOTween Ease
 * through ConvertEasingEnums. DelayedCall reuses the float TweenAnythingTo as a plain timer.
 */
namespace Prividex.Code.Modules.Tweener {
    using System;
    using Prividex.Code.Common.Interfaces;
    using UnityEngine;
    using UnityEngine.UI;
    using DG.Tweening;
    using DG.Tweening.Core;
    using DG.Tweening.Plugins.Options;
    using Prividex.Code.Common.EnumsAndConstants;
    using Ease = DG.Tweening.Ease;
    using com.rensavik.Unity.Converged;

    /// <summary>
    /// Proxy object for DOTween
    /// </summary>
    public class TweenerProxy : ConvergedMonoBehaviour, ITweener {
        /// <summary>
        /// DOTween starts with recycling off, safe mode on and default logging. The default ease is
        /// set to linear, and it applies to tweens created after this point. So the methods that
        /// set no ease of their own (fill amount, canvas alpha, both TweenAnythingTo overloads and
        /// DelayedCall) run linearly only once this has run.
        /// </summary>
        protected override void Awake() {
            base.Awake();
            DOTween.Init(false, true, LogBehaviour.Default);
            DOTween.defaultEaseType = Ease.Linear;
        }

        public ITween TweenFillAmountOfImage( Image image, float endValue, float duration ) {
            return new TweenProxy( image.DOFillAmount( endValue, duration ) );
        }

        public ITween TweenAnythingTo( TweenerGetter<float> getter, TweenerSetter<float> setter, float endValue, float durationSeconds )
        {
            // The caller's getter and setter are wrapped in lambdas because DOTween.To expects its
            // own delegate types. On each update DOTween reads the current value through getter
            // and writes the interpolated value through setter until endValue is reached.
            return new TweenProxy( DOTween.To( () => getter(), newValue => setter( newValue ), endValue, durationSeconds ) );
        }

        public ITween TweenAnythingTo( TweenerGetter<int> getter, TweenerSetter<int> setter, int endValue, float durationSeconds )
        {
            // Same adaptation for int values, so setter receives whole numbers on the way to
            // endValue.
            return new TweenProxy( DOTween.To( () => getter(), newValue => setter( newValue ), endValue, durationSeconds ) );
        }

        public ITween TweenCanvasGroupAlphaTo(CanvasGroup canvasGroup, float endValue, float durationSeconds)
        {
            return new TweenProxy( canvasGroup.DOFade(endValue, durationSeconds) );
        }

        public ITween TweenMaterialColorTo(Material material, Color color, float durationSeconds, float delaySeconds = 0.0f, TweenerEasing easing = TweenerEasing.Linear, Action onComplete = null) {
            // The delay runs before the tween starts. For example, delaySeconds 0.5 with
            // durationSeconds 1 reaches the colour 1.5 s after the call. The completion lambda
            // uses ?.Invoke, so the default null onComplete simply does nothing.
            return new TweenProxy(material.DOColor(color, durationSeconds).SetDelay(delaySeconds).SetEase(ConvertEasingEnums(easing)).OnComplete(() => onComplete?.Invoke())); 
        }

        public ITween TweenSpriteRendererColorTo(SpriteRenderer spriteRenderer, Color color, float durationSeconds, float delaySeconds = 0.0f, TweenerEasing easing = TweenerEasing.Linear, Action onComplete = null) {
            return new TweenProxy(spriteRenderer.DOColor(color, durationSeconds).SetDelay(delaySeconds).SetEase(ConvertEasingEnums(easing)).OnComplete(() => onComplete?.Invoke()));
        }

        public ITween TweenGraphicColorTo(Graphic graphic, Color color, float durationSeconds, float delaySeconds = 0.0f, TweenerEasing easing = TweenerEasing.Linear, Action onComplete = null)
        {
            return new TweenProxy( graphic.DOColor( color, durationSeconds ).SetDelay( delaySeconds ).SetEase( ConvertEasingEnums( easing ) ).OnComplete( () => onComplete?.Invoke() ) );
            
        }

        public ITween TweenTransformLocalPositionTo(Transform transformToTween, Vector3 targetPosition, float durationSeconds, float delaySeconds = 0.0f, TweenerEasing easing = TweenerEasing.Linear, Action onComplete = null) {
            // DOLocalMove moves in the parent's space, whereas TweenTransformPositionTo below uses
            // DOMove, which moves in world space.
            return new TweenProxy( transformToTween.DOLocalMove( targetPosition, durationSeconds ).SetDelay(delaySeconds).SetEase(ConvertEasingEnums(easing)).OnComplete(() => onComplete?.Invoke()) ); 
        }

        public ITween TweenTransformPositionTo(Transform transformToTween, Vector3 targetPosition, float durationSeconds, float delaySeconds = 0.0f, TweenerEasing easing = TweenerEasing.Linear, Action onComplete = null) {
            return new TweenProxy( transformToTween.DOMove( targetPosition, durationSeconds ).SetDelay(delaySeconds).SetEase(ConvertEasingEnums(easing)).OnComplete(() => onComplete?.Invoke()) ); 
        }

        public ITween TweenTransformScaleTo(Transform transformToTween, Vector3 targetScale, float durationSeconds, float delaySeconds = 0.0f, TweenerEasing easing = TweenerEasing.Linear, Action onComplete = null) {
            return new TweenProxy( transformToTween.DOScale(targetScale, durationSeconds).SetDelay(delaySeconds).SetEase(ConvertEasingEnums(easing)).OnComplete(() => onComplete?.Invoke()) );
        }

        /// <summary>
        /// Stops every tween DOTween has registered with this object as its target. With complete
        /// set to true, they jump to their end values first. Tweens from TweenAnythingTo are built
        /// with DOTween.To and no target is set on them here, so this call does not reach them.
        /// </summary>
        public void KillTweensOf(UnityEngine.Object target, bool complete = false) {
            DOTween.Kill(target, complete);
        }

        public ITween DelayedCall(float delaySeconds, Action callback) {
            // The tween animates a constant 0 into a setter that does nothing, so only its length
            // matters. For example, DelayedCall(2, cb) fires cb when the 2 s tween completes. The
            // tween is returned so the caller can Kill it and cancel the callback.
            var tween = TweenAnythingTo(() => 0f, (float value) => { }, 0f /*Value doesn't matter*/, delaySeconds);
            tween.OnComplete( callback );
            return tween;
        }

        /// <summary>
        /// Passing an easing that is not mapped here to the methods above throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static Ease ConvertEasingEnums( TweenerEasing easing ) {
            // Each TweenerEasing value maps to one DOTween Ease; for example QuadOut becomes
            // Ease.OutQuad. TweenProxy holds the same table, so a new TweenerEasing value has to
            // be added to both switches.
            switch ( easing ) {
                case TweenerEasing.Linear:
                    return Ease.Linear;
                case TweenerEasing.LinearInOut:
                    return Ease.InOutExpo;
                case TweenerEasing.QuadIn:
                    return Ease.InQuad;
                case TweenerEasing.QuadOut:
                    return Ease.OutQuad;
                case TweenerEasing.BackIn:
                    return Ease.InBack;
                case TweenerEasing.BackOut:
                    return Ease.OutBack;
                case TweenerEasing.ElasticIn:
                    return Ease.InElastic;
                case TweenerEasing.ElasticOut:
                    return Ease.OutElastic;
                case TweenerEasing.SineIn:
                    return Ease.InSine;
                case TweenerEasing.SineOut:
                    return Ease.OutSine;
                case TweenerEasing.SineInOut:
                    return Ease.InOutSine;
                case TweenerEasing.QuadInOut:
                    return Ease.InOutQuad;
                case TweenerEasing.QuintInOut:
                    return Ease.InOutQuint;
                case TweenerEasing.CubicInOut:
                    return Ease.InOutCubic;
                default:
                    throw new ArgumentOutOfRangeException( "easing", easing, null );
            }
        }
    }
}
