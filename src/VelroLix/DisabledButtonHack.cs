/*
 * Each fast update sets the canvas group alpha to 1 while the button is interactable. Otherwise it
 * sets the configured faded alpha, which defaults to 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix
{
    [RequireComponent(typeof(CanvasGroup))]
    public class DisabledButtonHack : FastUpdatableMonoBehaviour
    {
        [SerializeField] private Button _button;
        [SerializeField] private CanvasGroup _canvasGroup;

        [SerializeField] private float _disabledAlpha = 0.75f;

        protected override void FastUpdate() => _canvasGroup.alpha = _button.interactable ? 1 : _disabledAlpha;
    }
}
