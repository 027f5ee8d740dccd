/*
 * Keeps a second stepper in step with an original one. On enable it copies the original's minimum,
 * maximum, current and step values into the mobilized stepper and places a shade clone on the root
 * canvas, and each value change on the mobilized stepper writes all four values back to the
 * original.
 */
namespace Prividex.Code.Common.UI {
    using UnityEngine;

    internal class NumericStepperMobilizer : MonoBehaviour {
        [SerializeField] private NumericStepper originalStepper;
        [SerializeField] private NumericStepper mobilizedStepper;
        [SerializeField] private Transform mobilizedTransform;
        [SerializeField] private Transform shadeProto;
        [SerializeField] private GameObject originalMaximumButtonRoot;
        [SerializeField] private GameObject mobilizedMaximumButtonRoot;
		
        private Transform shade;

        private void Awake() {
            // The prototype is hidden so only its clones appear; a clone of an inactive object
            // starts inactive, hence the explicit activation in OnEnable.
            this.shadeProto.gameObject.SetActive(false);
            // The maximum button's visibility is mirrored only once here, so later changes to the
            // original's root are not followed.
            this.mobilizedMaximumButtonRoot.SetActive(this.originalMaximumButtonRoot.activeSelf);
            this.mobilizedStepper.OnValueChangeDecimal += (value) => {
                this.originalStepper.SetValues(this.mobilizedStepper.MinimumValue, this.mobilizedStepper.MaximumValue, this.mobilizedStepper.CurrentValue, this.mobilizedStepper.StepValue);
            };
        }

        private void OnEnable() {
            Canvas rootCanvas = this.GetComponentInParent<Canvas>().rootCanvas;
            this.shade = Instantiate(this.shadeProto, rootCanvas.transform, false);
            this.shade.gameObject.SetActive(true);
            this.mobilizedStepper.SetValuesWithoutNotify(this.originalStepper.MinimumValue, this.originalStepper.MaximumValue, this.originalStepper.CurrentValue, this.originalStepper.StepValue);
        }

        private void OnDisable() {
            if(this.shade != null) {
                Destroy(this.shade.gameObject);
                this.shade = null;
            }
        }
    }
}
