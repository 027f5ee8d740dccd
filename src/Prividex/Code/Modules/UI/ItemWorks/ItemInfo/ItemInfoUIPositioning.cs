/*
 * Scrolls the item info view back to its top once the inner part reports done and again on each
 * position update. After done, the view is hidden for one frame, then scrolled and shown, and
 * updates during that frame are ignored.
 */
using System.Collections;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo {
    internal class ItemInfoUIPositioning : MonoBehaviour {

        [SerializeField]
        private ItemInfoUIBindings bindings;

        private bool isPositioningUnderway;

        private Vector3 offset;

        private void Start() {
            bindings.Inner.OnDone += PositionItemInfo;
            bindings.PositionCorrectionSlave.OnPositionUpdate += () => {
                // Unity makes !this true once the component is destroyed, so a late event does
                // nothing.
                if (!this || isPositioningUnderway) {
                    return;
                }
                ActuallyPosition();
            };
        }

        private void PositionItemInfo() {
            StartCoroutine(Position());
        }

        private IEnumerator Position() {
            isPositioningUnderway = true;
            bindings.CanvasGroup.alpha = 0;
            yield return null;
            ActuallyPosition();
            bindings.CanvasGroup.alpha = 1;
            isPositioningUnderway = false;
        }

        private void ActuallyPosition() {
            bindings.ScrollRect.verticalNormalizedPosition = 1;
        }
    }
}
