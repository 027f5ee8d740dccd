/*
 * Inspector-assigned references for the payment bonus tab, exposed read-only to
 * PayBonusesTabController. They cover the progress slider and its hint, the checkmark row with its
 * item and spacer prototypes, and the per-bonus item rows together with the layout element sized
 * to them. They also cover the preview area, where a numeric stepper picks a sum and shows the
 * resulting real money and items.
 */
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesTabBindings : MonoBehaviour
    {
        [SerializeField]
        private Slider _slider;
        public Slider Slider => _slider;

        /// <summary>
        /// The controller sets its Text to the MoneyReal count.
        /// </summary>
        [SerializeField]
        private AbstractSimpleHintInvoker _sliderHint;
        public AbstractSimpleHintInvoker SliderHint => _sliderHint;

        [SerializeField]
        private Transform _checkmarkContent;
        public Transform CheckmarkContent => _checkmarkContent;

        [SerializeField]
        private PayBonusesTabCheckmark _checkmarkItemPrototype;
        public PayBonusesTabCheckmark CheckmarkItemPrototype => _checkmarkItemPrototype;

        [SerializeField]
        private GameObject _checkmarkSpacerPrototype;
        public GameObject CheckmarkSpacerPrototype => _checkmarkSpacerPrototype;
        
        /// <summary>
        /// The controller copies ItemsRowContent's height into this element's minHeight every
        /// FixedUpdate.
        /// </summary>
        [SerializeField]
        private LayoutElement _itemsScrollGroupLayout;
        public LayoutElement ItemsScrollGroupLayout => _itemsScrollGroupLayout;

        [SerializeField]
        private RectTransform _itemsRowContent;
        public RectTransform ItemsRowContent => _itemsRowContent;

        [SerializeField]
        private GameObject _itemsRowPrototype;
        public GameObject ItemsRowPrototype => _itemsRowPrototype;

        [SerializeField]
        private Scrollbar _verticalScrollbar;
        public Scrollbar VerticalScrollbar => _verticalScrollbar;

        [SerializeField]
        private TextMeshProUGUI _showBonusesLabel;
        public TextMeshProUGUI ShowBonusesLabel => _showBonusesLabel;

        /// <summary>
        /// The controller polls this stepper; a value left unchanged for ten 0.1-second ticks
        /// triggers a preview request.
        /// </summary>
        [SerializeField]
        private NumericStepper _showBonusesNumericStepper;
        public NumericStepper ShowBonusesNumericStepper => _showBonusesNumericStepper;

        /// <summary>
        /// Shown only when the preview response has a positive MoneyReal.
        /// </summary>
        [SerializeField]
        private GameObject _showBonusesRealMoneyGroup;
        public GameObject ShowBonusesRealMoneyGroup => _showBonusesRealMoneyGroup;

        [SerializeField]
        private TextMeshProUGUI _showBonusesRealMoneyLabel;
        public TextMeshProUGUI ShowBonusesRealMoneyLabel => _showBonusesRealMoneyLabel;
        [SerializeField]

        private GameObject _showBonusesCoinsGroup;
        public GameObject ShowBonusesCoinsGroup => _showBonusesCoinsGroup;

        [SerializeField]
        private TextMeshProUGUI _showBonusesCoinsLabel;
        public TextMeshProUGUI ShowBonusesCoinsLabel => _showBonusesCoinsLabel;

        /// <summary>
        /// Its constraintCount is set to 3 for six or nine preview items, and otherwise to the item
        /// count capped at 4.
        /// </summary>
        [SerializeField]
        private GridLayoutGroup _showBonusesItemsGroup;
        public GridLayoutGroup ShowBonusesItemsGroup => _showBonusesItemsGroup;
    }
}
