/*
 * Holds inspector references to the parts of an item count window and exposes each through a
 * read-only property: its message and description texts, an item object, a numeric stepper, and
 * the yes and no buttons with their labels. It has no logic of its own; other code reads these
 * properties to fill in and wire up the window.
 */
using Prividex.Code.Common.UI;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Common.Scripts.ItemCountWindow
{
    public class ItemCountWindowBindings : MonoBehaviour
    {
        [SerializeField]
        private TMPro.TextMeshProUGUI messageTextField;

        [SerializeField]
        private TMPro.TextMeshProUGUI descriptionTextField;

        [SerializeField]
        private GameObject item;

        [SerializeField]
        private NumericStepper numericStepper;

        [SerializeField]
        private Button yesButton;

        [SerializeField]
        private Button noButton;

        [SerializeField]
        private TMPro.TextMeshProUGUI yesButtonLabel;

        [SerializeField]
        private TMPro.TextMeshProUGUI noButtonLabel;

        public GameObject Item => item;
        public NumericStepper NumericStepper => numericStepper;
        public Button YesButton => yesButton;
        public Button NoButton => noButton;
        public TMPro.TextMeshProUGUI MessageTextField => messageTextField;
        public TMPro.TextMeshProUGUI DescriptionTextField => descriptionTextField;
        public TMPro.TextMeshProUGUI YesButtonLabel => yesButtonLabel;
        public TMPro.TextMeshProUGUI NoButtonLabel => noButtonLabel;
    }
}
