/*
 * Holds the aura-change screen's UI references. Each one is assigned in the Unity inspector
 * through a private [SerializeField] field and read by other code through a getter-only property
 * of the same name. The component has no logic of its own, so whatever fills the labels, reads the
 * slider or wires the buttons does it through these properties.
 */
using System.Collections.Generic;
using ZenbeRix.Common.Scripts.DropDown;
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Smithy.ChangeAura.Scripts
{
    public class ChangeAuraBindings : MonoBehaviour
    {
        /// <summary>
        /// Like every field here, this stays null unless it is assigned on the prefab or scene
        /// object. A missing assignment shows up as a NullReferenceException wherever a caller
        /// first uses the property.
        /// </summary>
        [SerializeField]
        private TabGroup itemsTabGroup;

        public TabGroup ItemsTabGroup => itemsTabGroup;
        
        [SerializeField]
        private GameObject auraTabItem;

        public GameObject AuraTabItem => auraTabItem;

        [SerializeField]
        private GameObject itemsContent;

        public GameObject ItemsContent => itemsContent;
        
        [SerializeField]
        private DropDownCompound auraDropdown;

        public DropDownCompound AuraDropdown => auraDropdown;
        
        [SerializeField]
        private GameObject selectedItemsGroup;

        public GameObject SelectedItemsGroup => selectedItemsGroup;

        [SerializeField]
        private TextMeshProUGUI moneyExchangeLabel;

        public TextMeshProUGUI MoneyExchangeLabel => moneyExchangeLabel;

        [SerializeField]
        private TextMeshProUGUI playerMoneyLabel;

        public TextMeshProUGUI PlayerMoneyLabel => playerMoneyLabel;
        
        [SerializeField]
        private TextMeshProUGUI crystalAmountLabel;

        public TextMeshProUGUI CrystalAmountLabel => crystalAmountLabel;

        [SerializeField]
        private TextMeshProUGUI nameCoinAmountLabel;

        public TextMeshProUGUI NameCoinAmountLabel => nameCoinAmountLabel;

        [SerializeField]
        private Slider moneyExchangeSlider;

        public Slider MoneyExchangeSlider => moneyExchangeSlider;

        [SerializeField]
        private Button buyChangeButton;

        public Button BuyChangeButton => buyChangeButton;
        
        [SerializeField]
        private Button discountButton;

        public Button DiscountButton => discountButton;

        [SerializeField]
        private TextMeshProUGUI buyChangeButtonLabel;

        public TextMeshProUGUI BuyChangeButtonLabel => buyChangeButtonLabel;

        [SerializeField]
        private TextMeshProUGUI discountButtonLabel;

        public TextMeshProUGUI DiscountButtonLabel => discountButtonLabel;

        [SerializeField]
        private TextMeshProUGUI oldPriceValue;

        public TextMeshProUGUI OldPriceValue => oldPriceValue;

        [SerializeField]
        private TextMeshProUGUI newPriceValue;

        public TextMeshProUGUI NewPriceValue => newPriceValue;

        /// <summary>
        /// The property returns this same List instance, not a copy. A caller that adds or removes
        /// entries changes the list the component itself holds.
        /// </summary>
        [SerializeField]
        private List<GameObject> saleObjects;

        public List<GameObject> SaleObjects => saleObjects;
    }
}
