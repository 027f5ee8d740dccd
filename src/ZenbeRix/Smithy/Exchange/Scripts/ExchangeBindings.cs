/*
 * Holds the smithy exchange screen's text labels, buttons, toggles, slider and group objects and
 * exposes each one through a read-only property. The references are assigned in the Unity
 * inspector and serialized with the scene or prefab. This class never reads or changes the widgets
 * itself. Callers fetch the components through the properties to set text, show or hide groups and
 * attach handlers. A field left unassigned in the editor reaches every caller as null.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Smithy.Exchange.Scripts
{
    /// <summary>
    /// As a MonoBehaviour it only gets its serialized fields filled when attached to a scene or
    /// prefab object, and it has no lifecycle methods of its own.
    /// </summary>
    public class ExchangeBindings : MonoBehaviour
    {
        /// <summary>
        /// The fields are private but marked SerializeField, so the inspector can assign them while
        /// code elsewhere can reach them only through the matching getters below.
        /// </summary>
        [SerializeField] private TextMeshProUGUI itemGroupLabel;
        [SerializeField] private TextMeshProUGUI infoLabel;
        [SerializeField] private TextMeshProUGUI runeInfoLabel;
        [SerializeField] private TextMeshProUGUI moneyExchangeLabel;
        [SerializeField] private TextMeshProUGUI playerMoneyLabel;
        [SerializeField] private TextMeshProUGUI crystalAmountLabel;
        [SerializeField] private TextMeshProUGUI nameCoinAmountLabel;
        [SerializeField] private GameObject itemsGroupContent;
        [SerializeField] private GameObject runesGroup;
        [SerializeField] private GameObject moneyGroup;
        [SerializeField] private GameObject weaponTypeGroup;
        [SerializeField] private GameObject twoOneHandWeaponsGroup;
        [SerializeField] private GameObject runeCheckBoxesGroup;
        [SerializeField] private GameObject runeCheckBoxItem;
        [SerializeField] private GameObject twoOneChoiceWarningGroup;
        /// <summary>
        /// The Slider component itself is exposed, so callers can read its value and subscribe to
        /// its onValueChanged event directly.
        /// </summary>
        [SerializeField] private Slider moneyExchangeSlider;
        /// <summary>
        /// Buttons and their text labels are held as separate references, so a caller can change a
        /// button's caption without looking the label up among the button's children.
        /// </summary>
        [SerializeField] private Button buyChangeButton;
        [SerializeField] private Button discountButton;
        [SerializeField] private Button stateChangeButton;
        [SerializeField] private TextMeshProUGUI buyChangeButtonLabel;
        [SerializeField] private TextMeshProUGUI discountButtonLabel;
        [SerializeField] private TextMeshProUGUI stateChangeButtonLabel;
        [SerializeField] private TextMeshProUGUI weaponTypeLabel;
        [SerializeField] private TextMeshProUGUI twoHandToggleLabel;
        [SerializeField] private TextMeshProUGUI oneHandToggleLabel;
        [SerializeField] private TextMeshProUGUI twoOneChoiceLabel;
        [SerializeField] private TextMeshProUGUI twoOneChoiceWarning;
        [SerializeField] private TextMeshProUGUI oldPriceValue;
        [SerializeField] private TextMeshProUGUI newPriceValue;
        /// <summary>
        /// SaleObjects returns this same List instance, not a copy, so entries added or removed
        /// through the property change the list stored on this component.
        /// </summary>
        [SerializeField] private List<GameObject> saleObjects;
        /// <summary>
        /// Nothing in this class links the two toggles, so reading one toggle's isOn says nothing
        /// about the other's state.
        /// </summary>
        [SerializeField] private Toggle twoHandToggle;
        [SerializeField] private Toggle oneHandToggle;
        [SerializeField] private GameObject oneHandItem1;
        [SerializeField] private GameObject oneHandItem2;
        /// <summary>
        /// Each getter has no setter, so callers cannot swap out a reference and the references
        /// change only through serialization.
        /// </summary>
        public TextMeshProUGUI ItemGroupLabel => itemGroupLabel;
        public TextMeshProUGUI InfoLabel => infoLabel;
        public TextMeshProUGUI RuneInfoLabel => runeInfoLabel;
        public TextMeshProUGUI MoneyExchangeLabel => moneyExchangeLabel;
        public TextMeshProUGUI PlayerMoneyLabel => playerMoneyLabel;
        public TextMeshProUGUI CrystalAmountLabel => crystalAmountLabel;
        public TextMeshProUGUI NameCoinAmountLabel => nameCoinAmountLabel;
        public GameObject ItemsGroupContent => itemsGroupContent;
        public GameObject RunesGroup => runesGroup;
        public GameObject MoneyGroup => moneyGroup;
        public GameObject WeaponTypeGroup => weaponTypeGroup;
        public GameObject TwoOneHandWeaponsGroup => twoOneHandWeaponsGroup;
        public GameObject RuneCheckBoxesGroup => runeCheckBoxesGroup;
        public GameObject RuneCheckBoxItem => runeCheckBoxItem;
        public GameObject TwoOneChoiceWarningGroup => twoOneChoiceWarningGroup;
        public Slider MoneyExchangeSlider => moneyExchangeSlider;
        public Button BuyChangeButton => buyChangeButton;
        public Button DiscountButton => discountButton;
        public Button StateChangeButton => stateChangeButton;
        public TextMeshProUGUI BuyChangeButtonLabel => buyChangeButtonLabel;
        public TextMeshProUGUI DiscountButtonLabel => discountButtonLabel;
        public TextMeshProUGUI StateChangeButtonLabel => stateChangeButtonLabel;
        public TextMeshProUGUI WeaponTypeLabel => weaponTypeLabel;
        public TextMeshProUGUI TwoHandToggleLabel => twoHandToggleLabel;
        public TextMeshProUGUI OneHandToggleLabel => oneHandToggleLabel;
        public TextMeshProUGUI TwoOneChoiceLabel => twoOneChoiceLabel;
        public TextMeshProUGUI TwoOneChoiceWarning => twoOneChoiceWarning;
        public TextMeshProUGUI OldPriceValue => oldPriceValue;
        public TextMeshProUGUI NewPriceValue => newPriceValue;
        public List<GameObject> SaleObjects => saleObjects;
        public Toggle TwoHandToggle => twoHandToggle;
        public Toggle OneHandToggle => oneHandToggle;
        public GameObject OneHandItem1 => oneHandItem1;
        public GameObject OneHandItem2 => oneHandItem2;
    }
}
