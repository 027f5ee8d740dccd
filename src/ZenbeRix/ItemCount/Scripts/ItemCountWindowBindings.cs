/*
 * Holds the inspector-assigned references for an item-count window: message and description texts,
 * an item view, a numeric stepper, yes/no buttons and their labels. It exposes them as read-only
 * properties, so a controller can reach these widgets without editing the serialized fields.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.ItemCount.Scripts
{
    /// <summary>
    /// Each property returns its serialized field as is, with no null check, so a reference left
    /// unassigned in the inspector fails only when a caller uses it.
    /// </summary>
    public class ItemCountWindowBindings : MonoBehaviour
    {
        [SerializeField] 
        private TextMeshProUGUI _messageTextField;
        
        [SerializeField] 
        private TextMeshProUGUI _descriptionTextField;

        [SerializeField] 
        private AbstractItem _item;
        
        [SerializeField]
        private NumericStepper _numericStepper;

        [SerializeField] 
        private Button _yesButton;
        
        [SerializeField] 
        private Button _noButton;

        [SerializeField] 
        private TextMeshProUGUI _yesButtonLabel;

        [SerializeField] 
        private TextMeshProUGUI _noButtonLabel;

        public AbstractItem Item => _item;

        public NumericStepper NumericStepper => _numericStepper;

        public Button YesButton => _yesButton;

        public Button NoButton => _noButton;

        public TextMeshProUGUI MessageTextField => _messageTextField;

        public TextMeshProUGUI DescriptionTextField => _descriptionTextField;

        public TextMeshProUGUI YesButtonLabel => _yesButtonLabel;

        public TextMeshProUGUI NoButtonLabel => _noButtonLabel;
    }
}
