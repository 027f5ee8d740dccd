/*
 * Fits the item-info window's height to its content after each setup. On the inner panel's OnDone
 * it hides the window for one frame so the layout can settle, then sets the height, scrolls to the
 * top and shows the window again.
 */
using System;
using System.Collections;
using UnityEngine;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemInfoUIPositioning : MonoBehaviour
    {
        [SerializeField] private TemEffectItemInfoUIBindings _bindings;
        private bool isPositioningUnderway;
        private float _maxHeight;
        private Vector3 offset;

        private void Start()
        {
            // The starting height is the cap. For example, with a cap of 600, content of 400 gives
            // 400, and content of 900 gives 600 with the rest scrollable.
            _maxHeight = _bindings.WindowRectTransfrom.rect.height;

            _bindings.Inner.OnDone += PositionItemInfo;
            _bindings.PositionCorrectionSlave.OnPositionUpdate += () =>
            {
                // Position updates are ignored once this component is destroyed, and while a
                // delayed positioning is pending, since that will size the window itself.
                if (this == false || isPositioningUnderway) return;
                ActuallyPosition();
            };
        }

        private void PositionItemInfo()
        {
            StartCoroutine(Position());
        }

        private IEnumerator Position()
        {
            isPositioningUnderway = true;

            _bindings.CanvasGroup.alpha = 0;

            yield return null;

            ActuallyPosition();

            _bindings.CanvasGroup.alpha = 1;

            isPositioningUnderway = false;
        }

        private void ActuallyPosition()
        {
            _bindings.WindowRectTransfrom.SetSizeWithCurrentAnchors(
                RectTransform.Axis.Vertical,
                Math.Min(_maxHeight, _bindings.InnerRectTransfrom.rect.height));
            _bindings.ScrollRect.verticalNormalizedPosition = 1f;
        }
    }
}
