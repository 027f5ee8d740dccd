/*
 * Pushes the pixel rectangle of the Canvas on this object to every PositionCorrectionSlave below
 * it. It does this once at Start and again whenever this RectTransform's dimensions change. Slaves
 * also pull the same rectangle through GetDimensions.
 */
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Common;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.PositionCorrection.Abstractions;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Prividex.Code.Modules.UI.PositionCorrection
{
    public class PositionCorrectionMaster : UIBehaviour
    {
        Canvas canvas;

        protected override void Start()
        {
            base.Start();

            canvas = GetComponent<Canvas>();
            UpdatePosition();
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();

            // Unity can raise this callback before Start has fetched the Canvas, and GetDimensions
            // would then dereference null, so those early calls are skipped.
            if (canvas != null)
            {
                UpdatePosition();
            }
        }

        void UpdatePosition()
        {
            foreach (var slave in GetComponentsInChildren<PositionCorrectionSlave>())
            {
                slave.UpdatePosition(GetDimensions());
            }
        }

        internal Rect GetDimensions()
        {
            return canvas.pixelRect;
        }
    }
}
