/*
 * Holds Inspector-assigned references to the hint's root object, canvas group, positioning rects
 * and text field, and exposes each one as a read-only property for the hint view.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHints {
    internal class SimpleHintBindings : MonoBehaviour {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private GameObject hintGameObject;
        [SerializeField] private RectTransform hintRectTransformRoot;
        /// <summary>
        /// The view reads this rect's size and lossy scale to keep the hint on screen. It can
        /// differ from the root rect that actually gets moved.
        /// </summary>
        [SerializeField] private RectTransform rectTransformForOverflowCalculation;
        [SerializeField] private TextMeshProUGUI textField;
        internal GameObject HintGameObject => hintGameObject;
        internal RectTransform HintRectTransformRoot => hintRectTransformRoot;
        internal RectTransform RectTransformForOverflowCalculation => rectTransformForOverflowCalculation;
        internal TextMeshProUGUI TextField => textField;
        internal CanvasGroup CanvasGroup => canvasGroup;
    }
}
