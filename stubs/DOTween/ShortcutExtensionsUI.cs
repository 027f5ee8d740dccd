// Stand-in for DOTween: shortcut tweens on UnityEngine.UI targets (CanvasGroup, Graphic, Image) and SpriteRenderer.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.Make<float, float, FloatOptions>(() => target.alpha, a => target.alpha = a, endValue, duration, Mathf.LerpUnclamped, target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration) =>
            ShortcutExtensions.ColorTo(() => target.color, c => target.color = c, endValue, duration, target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            ShortcutExtensions.FadeTo(() => target.color, c => target.color = c, endValue, duration, target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.Make<float, float, FloatOptions>(() => target.fillAmount, f => target.fillAmount = f, Mathf.Clamp01(endValue), duration, Mathf.LerpUnclamped, target);
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            ShortcutExtensions.ColorTo(() => target.color, c => target.color = c, endValue, duration, target);
    }
}
