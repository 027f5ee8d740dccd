/*
 * Holds the inspector-assigned references to the dressing room screen's UI objects and exposes
 * each one through a read-only property, so other code can reach the widgets without searching the
 * scene hierarchy. The fields fall into a shared header (layout, tabs, dropdowns) and three
 * panels: a shop panel with details, price and a buy button, a check panel with a change button,
 * and a reset panel with its own price, money displays and reset button. The class has no Unity
 * callbacks or logic of its own.
 */
using UnityEngine;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using ZenbeRix.Common.Scripts.DropDown;
using ZenbeRix.Common.Scripts;
using TMPro;
using UnityEngine.UI;

namespace ZenbeRix.Smithy.DressingRoom.Scripts {
    /// <summary>
    /// As a MonoBehaviour it must sit on a GameObject in the scene or prefab, where the inspector
    /// fills the serialized fields; any field left unassigned there stays empty, and code that
    /// reads it through its property gets nothing usable.
    /// </summary>
    public class DressingRoomBindings : MonoBehaviour {
        /// <summary>
        /// The layout group and the four GameObject groups are the top-level containers that other
        /// code can show or hide as whole sections.
        /// </summary>
        [SerializeField] private MyHorizontalLayoutGroup _mainHGroup;
        [SerializeField] private GameObject _itemsGroup;
        [SerializeField] private GameObject _detailsGroup;
        [SerializeField] private GameObject _checkGroup;
        [SerializeField] private GameObject _resetGroup;
        /// <summary>
        /// The tab group and its two tabs switch between the shop and check views; each tab's label
        /// is held separately so its text can be set without looking inside the Tab.
        /// </summary>
        [SerializeField] private TabGroup _tabGroup;
        [SerializeField] private Tab _shopTab;
        [SerializeField] private Tab _checkTab;
        [SerializeField] private TextMeshProUGUI _shopTabLabel;
        [SerializeField] private TextMeshProUGUI _checkTabLabel;
        /// <summary>
        /// Each dropdown is paired with a separate label, so the caption text can be changed
        /// independently of the dropdown's own contents.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _styleDropdownLabel;
        [SerializeField] private TextMeshProUGUI _slotDropdownLabel;
        [SerializeField] private DropDownCompound _styleDropdown;
        [SerializeField] private DropDownCompound _slotDropdown;
        /// <summary>
        /// The toggle group that follows holds the shop's image entries; toggles registered in one
        /// ToggleGroup can be switched on only one at a time, unless the group allows none.
        /// </summary>
        [SerializeField] private DressingItem _imageItem;
        [SerializeField] private ToggleGroup _shopImagesContent;
        /// <summary>
        /// Fields from here to the buy button belong to the shop's details section.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _details1Label;
        [SerializeField] private TextMeshProUGUI _details2Label;
        [SerializeField] private TextMeshProUGUI _priceLabel;
        [SerializeField] private TextMeshProUGUI _buyButtonLabel;
        [SerializeField] private GameObject _details1Group;
        [SerializeField] private GameObject _details2Group;
        /// <summary>
        /// The wallet and price displays each come as a matching trio of group object, bar object
        /// and CustomArticuleMoneyGroup, so a caller updating one display usually needs all three.
        /// </summary>
        [SerializeField] private GameObject _walletMoneyGroup;
        [SerializeField] private GameObject _walletMoneyBar;
        [SerializeField] private CustomArticuleMoneyGroup _walletArticuleMoney;
        [SerializeField] private GameObject _priceMoneyGroup;
        [SerializeField] private GameObject _priceMoneyBar;
        [SerializeField] private CustomArticuleMoneyGroup _priceArticuleMoney;
        [SerializeField] private Button _buyImageButton;
        /// <summary>
        /// Check panel: two labels, a second image toggle group with its container, and the change
        /// button.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _check1Label;
        [SerializeField] private TextMeshProUGUI _check2Label;
        [SerializeField] private TextMeshProUGUI _changeButtonLabel;
        [SerializeField] private GameObject _checkImagesGroup;
        [SerializeField] private ToggleGroup _checkImagesContent;
        [SerializeField] private Button _changeImageButton;
        /// <summary>
        /// Reset panel fields repeat the shop's price and money trios under a "2" suffix; they
        /// reference separate objects, so values written to the shop's displays do not appear here.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _reset1Label;
        [SerializeField] private TextMeshProUGUI _reset2Label;
        [SerializeField] private TextMeshProUGUI _priceLabel2;
        [SerializeField] private TextMeshProUGUI _resetButtonLabel;
        [SerializeField] private GameObject _resetImageObject;
        [SerializeField] private GameObject _walletMoneyGroup2;
        [SerializeField] private GameObject _walletMoneyBar2;
        [SerializeField] private CustomArticuleMoneyGroup _walletArticuleMoney2;
        [SerializeField] private GameObject _priceMoneyGroup2;
        [SerializeField] private GameObject _priceMoneyBar2;
        [SerializeField] private CustomArticuleMoneyGroup _priceArticuleMoney2;
        [SerializeField] private Button _resetImageButton;

        /// <summary>
        /// Getter-only properties stop callers from swapping the references, though the objects
        /// they return can still be changed freely.
        /// </summary>
        public MyHorizontalLayoutGroup MainHGroup { get => _mainHGroup; }
        public GameObject ItemsGroup { get => _itemsGroup; }
        public GameObject DetailsGroup { get => _detailsGroup; }
        public GameObject CheckGroup { get => _checkGroup; }
        public GameObject ResetGroup { get => _resetGroup; }
        public TabGroup TabGroup { get => _tabGroup; }
        public Tab ShopTab { get => _shopTab; }
        public Tab CheckTab { get => _checkTab; }
        public TextMeshProUGUI ShopTabLabel { get => _shopTabLabel; }

        public TextMeshProUGUI CheckTabLabel { get => _checkTabLabel; }

        public TextMeshProUGUI StyleDropdownLabel { get => _styleDropdownLabel; }
        public TextMeshProUGUI SlotDropdownLabel { get => _slotDropdownLabel; }
        public DropDownCompound StyleDropdown { get => _styleDropdown; }
        public DropDownCompound SlotDropdown { get => _slotDropdown; }
        public DressingItem ImageItem { get => _imageItem; }
        public ToggleGroup ShopImagesContent { get => _shopImagesContent; }
        public TextMeshProUGUI Details1Label { get => _details1Label; }
        public TextMeshProUGUI Details2Label { get => _details2Label; }
        public TextMeshProUGUI PriceLabel { get => _priceLabel; }
        public TextMeshProUGUI BuyButtonLabel { get => _buyButtonLabel; }
        public GameObject Details1Group { get => _details1Group; }
        public GameObject Details2Group { get => _details2Group; }
        public GameObject WalletMoneyGroup { get => _walletMoneyGroup; }
        public GameObject WalletMoneyBar { get => _walletMoneyBar; }
        public CustomArticuleMoneyGroup WalletArticuleMoney { get => _walletArticuleMoney; }
        public GameObject PriceMoneyGroup { get => _priceMoneyGroup; }
        public GameObject PriceMoneyBar { get => _priceMoneyBar; }
        public CustomArticuleMoneyGroup PriceArticuleMoney { get => _priceArticuleMoney; }
        public Button BuyImageButton { get => _buyImageButton; }
        public TextMeshProUGUI Check1Label { get => _check1Label; }
        public TextMeshProUGUI Check2Label { get => _check2Label; }
        public TextMeshProUGUI ChangeButtonLabel { get => _changeButtonLabel; }
        /// <summary>
        /// These two properties are declared in the reverse order of their fields; each still
        /// returns the field with its own name.
        /// </summary>
        public ToggleGroup CheckImagesContent { get => _checkImagesContent; }
        public GameObject CheckImagesGroup { get => _checkImagesGroup; }
        public Button ChangeImageButton { get => _changeImageButton; }
        public TextMeshProUGUI Reset1Label { get => _reset1Label; }
        public TextMeshProUGUI Reset2Label { get => _reset2Label; }
        public TextMeshProUGUI PriceLabel2 { get => _priceLabel2; }
        public TextMeshProUGUI ResetButtonLabel { get => _resetButtonLabel; }
        public GameObject ResetImageObject { get => _resetImageObject; }
        /// <summary>
        /// The "2" properties return the reset panel's instances, so code that refreshes the wallet
        /// display on both panels must write to both sets.
        /// </summary>
        public GameObject WalletMoneyGroup2 { get => _walletMoneyGroup2; }
        public GameObject WalletMoneyBar2 { get => _walletMoneyBar2; }
        public CustomArticuleMoneyGroup WalletArticuleMoney2 { get => _walletArticuleMoney2; }
        public GameObject PriceMoneyGroup2 { get => _priceMoneyGroup2; }
        public GameObject PriceMoneyBar2 { get => _priceMoneyBar2; }
        public CustomArticuleMoneyGroup PriceArticuleMoney2 { get => _priceArticuleMoney2; }
        public Button ResetImageButton { get => _resetImageButton; }
    }
}
