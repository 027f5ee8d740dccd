/*
 * Holds the serialized references to the hint's canvas group, object, root and measuring rect
 * transforms, and text field, and exposes each read-only so SimpleHintView can fetch them in its
 * Awake.
 */
using TMPro;
using UnityEngine;

namespace Prividex.Code.Modules.UI.SimpleHint {
    internal class SimpleHintBindings : MonoBehaviour {
        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private GameObject hintGameObject;

        [SerializeField] private RectTransform hintRectTransformRoot;

        /// <summary>
        /// Its rect size and lossy scale, not the root's, decide how far the hint is pushed back on
        /// screen.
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
