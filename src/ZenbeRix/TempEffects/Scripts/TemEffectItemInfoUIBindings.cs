/*
 * Holds the scene references for a temp-effect item info window. They are assigned in the Unity
 * inspector and exposed read-only, through internal properties, to code in the same assembly. The
 * component does no work of its own, and any reference left unassigned in the inspector is
 * returned as null.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Modules.UI.PositionCorrection.Abstractions;
using UnityEngine;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TemEffectItemInfoUIBindings : MonoBehaviour
    {
        [SerializeField]
        private MyScrollRect _scrollRect;

        [SerializeField]
        private TempEffectItemInfoInner _inner;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private AbstractPositionCorrectionSlave _positionCorrectionSlave;

        [SerializeField]
        private RectTransform _windowRectTransfrom;

        [SerializeField]
        private RectTransform _innerRectTransfrom;

        internal MyScrollRect ScrollRect => _scrollRect;

        internal TempEffectItemInfoInner Inner => _inner;

        internal CanvasGroup CanvasGroup => _canvasGroup;

        internal AbstractPositionCorrectionSlave PositionCorrectionSlave => _positionCorrectionSlave;

        internal RectTransform WindowRectTransfrom => _windowRectTransfrom;

        internal RectTransform InnerRectTransfrom => _innerRectTransfrom;
    }
}
