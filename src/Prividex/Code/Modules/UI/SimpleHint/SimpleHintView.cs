/*
 * Displays the current hint model. SetModel fades out and unsubscribes the old model, then fills
 * the text, fades in and starts a coroutine that places the hint near the pointer. In touch mode
 * the hint is placed once and again one frame later. Otherwise it follows the pointer every frame
 * until the fade-out completes and stops all coroutines.
 */
using System.Collections;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHint {
    [RequireComponent(typeof(SimpleHintBindings))]
    internal class SimpleHintView : MonoBehaviour {
        /// <summary>
        /// In pixels. It is added to the pointer position and then added again to the overlap.
        /// </summary>
        [SerializeField] private Vector2Int offset;

        internal ITweener Tweener { private get; set; }

        private SimpleHintBindings bindings;
        private ISimpleHintModel currentModel;

        private RectTransform hintRectTransformRoot;
        private RectTransform rectTransformForOverflowCalculation;

        private void Awake() {
            bindings = GetComponent<SimpleHintBindings>();
            bindings.HintGameObject.SetActive(false);
            bindings.CanvasGroup.alpha = 0;
            hintRectTransformRoot = bindings.HintRectTransformRoot;
            rectTransformForOverflowCalculation = bindings.RectTransformForOverflowCalculation;
        }

        internal void SetModel(ISimpleHintModel newModel) {
            if (currentModel != null) {
                Clear();
                currentModel.OnTextChange -= UpdateText;
                currentModel = null;
            }

            if (newModel != null) {
                currentModel = newModel;
                BuildFromModel();

                currentModel.OnTextChange += UpdateText;
                // Moving the hint to the last sibling draws it above its siblings.
                bindings.HintGameObject.transform.SetAsLastSibling();

                if (ApplicationConfig.IsTouchMode) {
                    StartCoroutine(FollowMouseForOneFrame());
                } else {
                    StartCoroutine(FollowMouse());
                }
            }
        }

        private IEnumerator FollowMouse() {
            while (true) {
                Position();
                yield return null;
            }
        }

        private IEnumerator FollowMouseForOneFrame() {
            Position();
            yield return null;
            Position();
        }

        private void Position() {
            Vector3 scale = rectTransformForOverflowCalculation.lossyScale;
            Vector3 position = new(Input.mousePosition.x, Input.mousePosition.y);
            position += new Vector3(offset.x, offset.y);

            Rect rect = rectTransformForOverflowCalculation.rect;
            // overlap.x is the position minus the scaled width; overlap.y is how far the scaled
            // height above the position passes Screen.height. With x 50, width 200, scale 1 and
            // offset 0, overlap.x is -150, so x is raised to 200.
            Vector2Int overlap = new((int)(position.x - (rect.width * scale.x)),
                (int)((position.y + (rect.height * scale.y)) - Screen.height));

            overlap += offset;

            if (overlap.x < 0) {
                position.x -= overlap.x;
            }

            if (overlap.y > 0) {
                position.y -= overlap.y;
            }

            hintRectTransformRoot.anchoredPosition = position;
        }

        /// <summary>
        /// Whitespace-only text leaves the hint hidden. Otherwise running tweens on the canvas
        /// group are killed before the fade-in starts.
        /// </summary>
        private void BuildFromModel() {
            if (!string.IsNullOrWhiteSpace(currentModel.Text)) {
                UpdateText();
                bindings.HintGameObject.SetActive(true);

                Tweener.KillTweensOf(bindings.CanvasGroup, false);
                Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, 1, 0.25f);
            }
        }

        private void UpdateText() {
            bindings.TextField.text = currentModel.Text;
        }

        /// <summary>
        /// The hint stays active and keeps following the pointer during the 0.25 second fade-out;
        /// only when the fade completes is it deactivated and its coroutines stopped.
        /// </summary>
        private void Clear() {
            Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, 0, 0.25f).OnComplete(() => {
                bindings.HintGameObject.SetActive(false);
                StopAllCoroutines();
            });
        }
    }
}
