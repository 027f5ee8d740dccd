/*
 * Caches the canvas on this object at Start and passes its pixel rectangle to each active
 * PositionCorrectionSlave below it, again whenever the rect transform's dimensions change.
 */
namespace Prividex.Code.Common.UI {
    using UnityEngine;
    using UnityEngine.EventSystems;

    public class PositionCorrectionMaster : UIBehaviour {
        private Canvas canvas;

        protected override void Start() {
            base.Start();
            this.canvas = this.GetComponent<Canvas>();
            this.UpdatePosition();
        }

        protected override void OnRectTransformDimensionsChange() {
            base.OnRectTransformDimensionsChange();

            // Dimension changes can arrive before Start has cached the canvas; those are skipped.
            if(this.canvas != null) {
                this.UpdatePosition();
            }
        }

        private void UpdatePosition() {
            foreach(PositionCorrectionSlave slave in this.GetComponentsInChildren<PositionCorrectionSlave>()) {
                slave.UpdatePosition(this.GetDimensions());
            }
        }

        public Rect GetDimensions() {
            return this.canvas.pixelRect;
        }
    }
}
