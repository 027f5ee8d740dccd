/*
 * Shows, positions and hides the hint panel. Awake starts it inactive at zero alpha. SetModel
 * fades out and unsubscribes from any previous model, then builds the new one, subscribes to its
 * text changes, moves the panel to the front and starts a coroutine that repositions it every
 * frame. The controller assigns Tweener, and it must be set before SetModel is called.
 */
using System.Collections;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.UI.Hints;
using Prividex.Code.Modules.Tweener.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHints {
    [RequireComponent(typeof(SimpleHintBindings))]
    internal class SimpleHintView : MonoBehaviour {
        [SerializeField] private Vector2Int offset;

        private SimpleHintBindings bindings;
        private ISimpleHintModel currentModel;
        private RectTransform hintRectTransformRoot;
        private RectTransform rectTransformForOverflowCalculation;
        internal ITweener Tweener { private get; set; }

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
                // Making it the last sibling draws the panel on top of the other children of the
                // same parent.
                bindings.HintGameObject.transform.SetAsLastSibling();
                if (ApplicationConfig.IsTouchMode) {
                    StartCoroutine(FollowStatic());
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

        private IEnumerator FollowStatic() {
            while (true) {
                Position();
                yield return null;
            }
        }
        
        /// <summary>
        /// Places the panel at the mouse position plus offset, then pushes it back when its scaled
        /// rect would cross the left or top screen edge. Example: offset (10,10), mouse (100,500),
        /// rect 200x50, scale 1 and screen height 540 give a start of (110,510). The check yields
        /// (-90,20), plus offset (-80,30), so the result is (190,480).
        /// </summary>
        private void Position() {
            var scale = rectTransformForOverflowCalculation.lossyScale;
            var mousePosition = new Vector3(Input.mousePosition.x, Input.mousePosition.y);
            mousePosition += new Vector3(offset.x, offset.y);
            var rect = rectTransformForOverflowCalculation.rect;
            var movedObjectPosition = new Vector2Int(
                (int) (mousePosition.x - rect.width * scale.x),
                (int) (mousePosition.y + rect.height * scale.y - Screen.height));
            movedObjectPosition += offset;

            if (movedObjectPosition.x < 0) {
                mousePosition.x -= movedObjectPosition.x;
            }

            if (movedObjectPosition.y > 0) {
                mousePosition.y -= movedObjectPosition.y;
            }

			hintRectTransformRoot.anchoredPosition = mousePosition;
        }
        
        private void BuildFromModel() {
            // Blank text leaves the panel inactive while the model stays attached, so a later text
            // change sets the field but does not show the panel.
            if (!string.IsNullOrWhiteSpace(currentModel.Text)) {
                UpdateText();
                bindings.HintGameObject.SetActive(true);
                Tweener.KillTweensOf(bindings.CanvasGroup);
                Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, 1, 0.25f);
            }
        }

        private void UpdateText() {
            bindings.TextField.text = currentModel.Text;
        }
        
        private void Clear() {
            // The panel is deactivated and repositioning stops only after the 0.25 second fade-out
            // completes.
            Tweener.TweenCanvasGroupAlphaTo(bindings.CanvasGroup, 0, 0.25f).OnComplete(() => {
                bindings.HintGameObject.SetActive(false);
                StopAllCoroutines();
            });
        }
    }
}
