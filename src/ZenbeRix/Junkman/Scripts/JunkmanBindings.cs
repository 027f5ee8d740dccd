/*
 * Holds the Unity inspector references for the junkman screen and exposes each one as a read-only
 * property. JunkmanController reaches its labels, icons, money view, sell button, item containers
 * and inventory only through these properties.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Junkman.Scripts
{
    public class JunkmanBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _description1Label;
        [SerializeField] private TextMeshProUGUI _description2Label;
        [SerializeField] private GameObject _humanIcon;
        [SerializeField] private GameObject _gnomeIcon;

        [SerializeField] private AbstractGeneralMoneyView _moneyView;
        [SerializeField] private TextMeshProUGUI _moneyViewLabel;
        [SerializeField] private Button _sellButton;
        [SerializeField] private TextMeshProUGUI _sellButtonLabel;

        /// <summary>
        /// Container for item rows while fewer than eight items are in the trade list. At eight or
        /// more, JunkmanController moves the rows into _gridItemsContent and shows _gridItemsGroup
        /// instead.
        /// </summary>
        [SerializeField] private Transform _tillEightItemsGroup;
        [SerializeField] private Transform _gridItemsGroup;
        [SerializeField] private Transform _gridItemsContent;
        [SerializeField] private Scrollbar _gridItemsScrollbar;
        /// <summary>
        /// Template that the row pool copies. JunkmanController places up to four trade items in
        /// each row.
        /// </summary>
        [SerializeField] private Transform _rowItemsPrototype;

        /// <summary>
        /// JunkmanController gets the inventory model provider from this object. It also casts this
        /// object to the notifier that reports item clicks.
        /// </summary>
        [SerializeField] private AbstractInventory _inventory;


        public TextMeshProUGUI TitleLabel => _titleLabel;
        public TextMeshProUGUI Description1Label => _description1Label;
        public TextMeshProUGUI Description2Label => _description2Label;
        public GameObject HumanIcon => _humanIcon;
        public GameObject GnomeIcon => _gnomeIcon;
        public AbstractGeneralMoneyView MoneyView => _moneyView;
        public TextMeshProUGUI MoneyViewLabel => _moneyViewLabel;
        public Button SellButton => _sellButton;
        public TextMeshProUGUI SellButtonLabel => _sellButtonLabel;
        public Transform TillEightItemsGroup => _tillEightItemsGroup;
        public Transform GridItemsGroup => _gridItemsGroup;
        public Transform GridItemsContent => _gridItemsContent;
        public Scrollbar GridItemsScrollbar => _gridItemsScrollbar;
        public Transform RowItemsPrototype => _rowItemsPrototype;
        public AbstractInventory Inventory => _inventory;

    }
}
