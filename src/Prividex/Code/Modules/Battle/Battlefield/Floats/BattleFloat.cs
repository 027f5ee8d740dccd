/*
 * Shows a floating battle text that rises and fades, then destroys its own GameObject. Show starts
 * a move tween and a fade tween, both of duration 3, and keeps them in a shared list that each
 * tween leaves on completion. ClearTweens kills whatever is still running, both on a repeat Show
 * and on destroy.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Prividex.Code.Modules.Tweener.Abstractions;

namespace Prividex.Code.Modules.Battle.Battlefield.Floats {
    internal class BattleFloat : MonoBehaviour {
        [SerializeField]
        private TextMeshProUGUI textfield;

        [SerializeField]
        private CanvasGroup canvasGroup;

        private List<ITween> tweens;

        internal void Show(string text, ITweener tweener) {
            // Stops the animation of an earlier Show so that two sets of tweens never drive the
            // same float.
            ClearTweens();
            tweens = new List<ITween>();

            textfield.text = text;

            Transform transform = base.transform;

            // The target comes from the current position, e.g. a float at y=50 rises to y=250.
            ITween moveTween = tweener.TweenTransformLocalPositionTo(
                transform,
                transform.localPosition + new Vector3(0, 200, 0),
                3,
                0,
                Tweener.Abstractions.TweenerEasing.Linear,
                null);
            tweens.Add(moveTween);

            // This overrides the Linear easing passed when the tween was created.
            moveTween.SetEase(TweenerEasing.InQuad);
            moveTween.OnComplete(() => tweens.Remove(moveTween));

            ITween fadeTween = tweener.TweenCanvasGroupAlphaTo(canvasGroup, 0, 3);
            tweens.Add(fadeTween);

            fadeTween.SetEase(TweenerEasing.OutExpo);
            fadeTween.OnComplete(() => {
                tweens.Remove(fadeTween);
                // When the fade completes the float is destroyed, and OnDestroy kills the move
                // tween if it is still running.
                Destroy(gameObject);
            });
        }

        private void ClearTweens() {
            tweens?.ForEach(tween => tween.Kill());
            tweens = null;
        }

        private void OnDestroy() =>
            ClearTweens();
    }
}
