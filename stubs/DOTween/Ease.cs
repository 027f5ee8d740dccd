// Stand-in for DOTween: the Ease values the project uses and their standard formulas.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InOutQuart, InOutQuint, InOutExpo,
        InElastic, OutElastic,
        InBack, OutBack,
        InBounce, OutBounce,
        OutExpo,
    }

    internal static class Easing
    {
        private const float Back = 1.70158f;
        private const float Elastic = (float)(2 * Math.PI / 3);

        internal static float Evaluate(Ease ease, float t)
        {
            if (t >= 1f) return 1f;
            if (t <= 0f) return 0f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - Pow(-2f * t + 2f, 2) / 2f;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: return 1f - Pow(1f - t, 3);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - Pow(-2f * t + 2f, 3) / 2f;
                case Ease.InOutQuart: return t < 0.5f ? 8f * Pow(t, 4) : 1f - Pow(-2f * t + 2f, 4) / 2f;
                case Ease.InOutQuint: return t < 0.5f ? 16f * Pow(t, 5) : 1f - Pow(-2f * t + 2f, 5) / 2f;
                case Ease.InOutExpo: return t < 0.5f ? Pow(2f, 20f * t - 10f) / 2f : (2f - Pow(2f, -20f * t + 10f)) / 2f;
                case Ease.OutExpo: return t >= 1f ? 1f : 1f - Pow(2f, -10f * t);
                case Ease.InElastic: return -Pow(2f, 10f * t - 10f) * (float)Math.Sin((t * 10f - 10.75f) * Elastic);
                case Ease.OutElastic: return Pow(2f, -10f * t) * (float)Math.Sin((t * 10f - 0.75f) * Elastic) + 1f;
                case Ease.InBack: return (Back + 1f) * t * t * t - Back * t * t;
                case Ease.OutBack: return 1f + (Back + 1f) * Pow(t - 1f, 3) + Back * Pow(t - 1f, 2);
                case Ease.InBounce: return 1f - OutBounce(1f - t);
                case Ease.OutBounce: return OutBounce(t);
                // Unset, and any value not listed, is eased as OutQuad here whatever
                // DOTween.defaultEaseType holds; in DOTween, Unset means a tween takes the default
                // ease type.
                default: return 1f - (1f - t) * (1f - t); // OutQuad
            }
        }

        private static float Pow(float x, float p) => (float)Math.Pow(x, p);

        private static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) return n * (t -= 1.5f / d) * t + 0.75f;
            if (t < 2.5f / d) return n * (t -= 2.25f / d) * t + 0.9375f;
            return n * (t -= 2.625f / d) * t + 0.984375f;
        }
    }
}
