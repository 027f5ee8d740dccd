// Stand-in for DOTween: shortcut tweens on Transform and Material (the tween's target is the object, for DOTween.Kill).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        private static readonly System.Random random = new System.Random();

        /// <summary>
        /// snapping is ignored here, unlike DOTween, where true rounds each value to a whole
        /// number.
        /// </summary>
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make<Vector3, Vector3, VectorOptions>(() => target.position, v => target.position = v, endValue, duration, Vector3.LerpUnclamped, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            DOTween.Make<Vector3, Vector3, VectorOptions>(() => target.localPosition, v => target.localPosition = v, endValue, duration, Vector3.LerpUnclamped, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            DOTween.Make<Vector3, Vector3, VectorOptions>(() => target.localScale, v => target.localScale = v, endValue, duration, Vector3.LerpUnclamped, target);

        /// <summary>Fast takes the shortest way on each axis; FastBeyond360 turns by the full difference.</summary>
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
            DOTween.Make<Quaternion, Vector3, QuaternionOptions>(() => target.localRotation, q => target.localRotation = q, endValue, duration, (start, end, t) =>
            {
                var from = start.eulerAngles;
                var change = end - from;
                // All modes but Fast turn by the plain Euler difference here, though DOTween's
                // WorldAxisAdd and LocalAxisAdd add the rotation around the axes instead.
                if (mode == RotateMode.Fast) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
                return Quaternion.Euler(from + change * t);
            }, target);

        /// <summary>Moves the local position by random offsets up to strength (shrinking with fadeOut) and ends where it started.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true) =>
            DOTween.Make<Vector3, float, VectorOptions>(() => target.localPosition, v => target.localPosition = v, strength, duration, (start, power, t) =>
            {
                if (t >= 1f) return start;
                // vibrato, randomness and snapping are ignored in this stub, which takes a new
                // random offset each frame, unlike DOTween, where they shape the shake.
                var offset = new Vector3((float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1, (float)random.NextDouble() * 2 - 1);
                return start + offset * (power * (fadeOut ? 1f - t : 1f));
            }, target).SetEase(Ease.Linear);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration) =>
            ColorTo(() => target.color, c => target.color = c, endValue, duration, target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration) =>
            FadeTo(() => target.color, c => target.color = c, endValue, duration, target);

        internal static TweenerCore<Color, Color, ColorOptions> ColorTo(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration, object target) =>
            DOTween.Make<Color, Color, ColorOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t, target);

        /// <summary>Tweens only the alpha; the colour's other channels stay as they are at each step.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> FadeTo(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration, object target) =>
            DOTween.Make<Color, Color, ColorOptions>(getter, setter, new Color(0, 0, 0, endValue), duration, (a, b, t) =>
            {
                var c = getter();
                c.a = a.a + (b.a - a.a) * t;
                return c;
            }, target);

        private static float Shortest(float degrees)
        {
            degrees %= 360f;
            return degrees > 180f ? degrees - 360f : degrees < -180f ? degrees + 360f : degrees;
        }
    }
}
