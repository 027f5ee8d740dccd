/*
 * Holds Inspector-assigned references to the item info scroll rect, its inner component, canvas
 * group and position correction component, and exposes each read-only to code in the same
 * assembly.
 */
using Prividex.Code.Modules.UI.PositionCorrection;
using Prividex.Code.Common.UI.MyUnityUI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    internal class ItemInfoUIBindings : MonoBehaviour
    {
        [SerializeField] private MyScrollRect scrollRect;
        [SerializeField] private ItemInfoInner inner;
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private PositionCorrectionSlave positionCorrectionSlave;

        internal MyScrollRect ScrollRect => scrollRect;
        internal ItemInfoInner Inner => inner;
        internal CanvasGroup CanvasGroup => canvasGroup;
        internal PositionCorrectionSlave PositionCorrectionSlave => positionCorrectionSlave;
    }
}
