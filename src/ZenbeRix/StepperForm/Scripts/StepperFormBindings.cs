/*
 * Gives a controller access to the stepper form's UI pieces: title and currency texts, the numeric
 * stepper with its "all" label, the commit button with its label, and the close label. Each field
 * is assigned in the Unity inspector and exposed read-only, and nothing here sets them at runtime.
 */
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.StepperForm.Scripts
{
    public class StepperFormBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _title;
        [SerializeField] private TextMeshProUGUI _currency;
        
        [SerializeField] private NumericStepper _numericStepper;
        /// <summary>
        /// Holds only the label text; the "all" button itself is not referenced here.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _numericStepperAllButtonLabel;
        
        [SerializeField] private Button _commitButton;
        [SerializeField] private TextMeshProUGUI _commitButtonLabel;
        /// <summary>
        /// No close Button is held here, only its label.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _closeButtonLabel;
        
        public TextMeshProUGUI Title => _title;
        public TextMeshProUGUI Currency => _currency;

        public NumericStepper NumericStepper => _numericStepper;
        public TextMeshProUGUI NumericStepperAllButtonLabel => _numericStepperAllButtonLabel;
        
        public Button CommitButton => _commitButton;
        public TextMeshProUGUI CommitButtonLabel => _commitButtonLabel;

        public TextMeshProUGUI CloseButtonLabel => _closeButtonLabel;
    }
}
