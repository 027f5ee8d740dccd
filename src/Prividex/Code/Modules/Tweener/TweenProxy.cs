        /*
         * Wraps one DOTween tween behind ITween, forwarding kill, complete, easing, looping and
         * callback registration to it. Callers pass plain Action callbacks, and each is adapted in
         * a lambda to the callback type DOTween expects.
         */
        namespace Prividex.Code.Modules.Tweener {
    using System;
    using DG.Tweening;
    using Prividex.Code.Common.Interfaces;
    using Prividex.Code.Common.EnumsAndConstants;
    using Ease = DG.Tweening.Ease;

    /// <summary>
    /// Proxy for DOTween
    /// </summary>
    public class TweenProxy : ITween {
        /// <summary>
        /// Set once in the constructor; every method acts on this tween and none exposes it.
        /// </summary>
        private readonly Tween realTween; 

        public TweenProxy(Tween tween) {
            this.realTween = tween;
        }
        public void Kill() {
            // Forwards to DOTween's Kill, which stops the tween where it is. Complete below
            // instead jumps it to its end values first.
            this.realTween.Kill();
        }
        
        public void Complete() {
            this.realTween.Complete();
        }

        public void OnComplete(Action callback) {
            // The lambda invokes callback without a null check, so the action is called exactly as
            // given when the tween finishes.
            this.realTween.OnComplete(() => callback());
        }

        public void OnKill(Action callback) {
            this.realTween.OnKill(() => callback());
        }
        
        public void SetEase(TweenerEasing easing) {
            // Uses this class's own copy of the easing table, so an unmapped value throws here as
            // it does in TweenerProxy.
            this.realTween.SetEase(ConvertEasingEnums(easing));
        }

        public void SetLoops(int loops) {
            // DOTween treats -1 as endless looping. Each finished loop fires the action registered
            // through OnStepComplete.
            this.realTween.SetLoops(loops);
        }

        public void OnStepComplete(Action callback) {
            this.realTween.OnStepComplete(() => callback());
        }
        
        /// <summary>
        /// Any value not listed throws ArgumentOutOfRangeException; TweenerProxy maps the same values.
        /// </summary>
        private static Ease ConvertEasingEnums( TweenerEasing easing ) {
            // The cases are ordered differently from TweenerProxy's switch, but each value maps to
            // the same Ease; for example SineInOut becomes Ease.InOutSine in both.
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
                case TweenerEasing.SineInOut:
                    return Ease.InOutSine;
                case TweenerEasing.SineIn:
                    return Ease.InSine;
                case TweenerEasing.SineOut:
                    return Ease.OutSine;
                case TweenerEasing.QuadInOut:
                    return Ease.InOutQuad;
                case TweenerEasing.QuintInOut:
                    return Ease.InOutQuint;
                case TweenerEasing.CubicInOut:
                    return Ease.InOutCubic;
                default:
                    throw new ArgumentOutOfRangeException("easing", easing, null);
            }
        }

    }
}
