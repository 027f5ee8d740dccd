/*
 * Holds the scene references the new-lot panel uses, assigned in the Unity inspector through
 * serialized private fields and exposed as read-only internal properties. Coin and crystal
 * versions of each price input sit side by side, and AuctionNewLotContent reads the set matching
 * the auction mode. Two properties resolve something on every access: the click notifier, via
 * GetComponent on its GameObject, and the inventory controller, via the inventory.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.UI;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.NewLotContent
{
    internal class AuctionNewLotContentBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI itemTitleField;
        /// <summary>
        /// Kept as a GameObject because Unity cannot serialize interface-typed fields. The
        /// interface is fetched in InventoryItemContextButtonClickNotifier.
        /// </summary>
        [SerializeField] private GameObject inventoryItemContextButtonClickNotifier;
        [SerializeField] private GameObject itemContainer;
        [SerializeField] private NumericStepper numberOfLotsStepper;
        [SerializeField] private CoinsMultiStepper startingBidCoinsMultiStepper;
        [SerializeField] private CoinsMultiStepper buyoutCoinsMultiStepper;
        [SerializeField] private CoinsMultiStepper bidStepCoinsMultiStepper;
        [SerializeField] private NumericStepper startingBidCrystalsStepper;
        [SerializeField] private NumericStepper buyoutCrystalsStepper;
        [SerializeField] private NumericStepper bidStepCrystalsStepper;
        [SerializeField] private TMP_Dropdown durationDropdown;
        [SerializeField] private AbstractGeneralMoneyView taxCoinsMoneyDisplay;
        [SerializeField] private AbstractGeneralMoneyView taxCrystalsMoneyDisplay;
        [SerializeField] private Button commitButton;
        [SerializeField] private Button clearButton;
        /// <summary>
        /// These two lists are toggled in opposite directions by ProcessAuctionModel according to
        /// IsCrystal.
        /// </summary>
        [SerializeField] private List<GameObject> activeIfPremiumMode;
        [SerializeField] private List<GameObject> activeIfCoinMode;
        [SerializeField] private AbstractInventory inventory;

        internal TextMeshProUGUI ItemTitleField => itemTitleField;
        /// <summary>
        /// Calls GetComponent on each read, so callers that subscribe should read it once, as Start
        /// does.
        /// </summary>
        internal IItemContextButtonClickNotifier InventoryItemContextButtonClickNotifier => inventoryItemContextButtonClickNotifier.GetComponent<IItemContextButtonClickNotifier>();
        internal GameObject ItemContainer => itemContainer;
        internal AbstractGeneralMoneyView TaxCoinsMoneyDisplay => taxCoinsMoneyDisplay;
        internal AbstractGeneralMoneyView TaxCrystalsMoneyDisplay => taxCrystalsMoneyDisplay;
        internal NumericStepper NumberOfLotsStepper => numberOfLotsStepper;
        internal CoinsMultiStepper StartingBidCoinsMultiStepper => startingBidCoinsMultiStepper;
        internal CoinsMultiStepper BuyoutCoinsMultiStepper => buyoutCoinsMultiStepper;
        internal CoinsMultiStepper BidStepCoinsMultiStepper => bidStepCoinsMultiStepper;
        internal NumericStepper StartingBidCrystalsStepper => startingBidCrystalsStepper;
        internal NumericStepper BuyoutCrystalsStepper => buyoutCrystalsStepper;
        internal NumericStepper BidStepCrystalsStepper => bidStepCrystalsStepper;
        internal TMP_Dropdown DurationDropdown => durationDropdown;
        internal Button CommitButton => commitButton;
        internal Button ClearButton => clearButton;
        internal List<GameObject> ActiveIfPremiumMode => activeIfPremiumMode;
        internal List<GameObject> ActiveIfCoinMode => activeIfCoinMode;

        /// <summary>
        /// Asks the inventory for its controller on every read. ProcessAuctionModel sets
        /// RequestVariant on it before Reload is called.
        /// </summary>
        internal IInventoryController InventoryController => inventory.GetInventoryController();
    }
}
