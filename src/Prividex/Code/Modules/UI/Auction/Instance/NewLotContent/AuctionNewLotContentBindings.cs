/*
 * Holds the inspector-assigned widgets of the new-lot form and exposes them read-only to
 * AuctionNewLotContent. Most properties return the serialized field directly. Several references
 * are stored as plain GameObjects, and their properties look up an interface component on every
 * read: the inventory click notifier, both tax displays and the inventory controller. A missing
 * component there shows up as a null result only at the moment of use, not when the scene loads.
 */
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.Inventory;
using Prividex.Code.Common.Interfaces.UI.ItemWorks;
using Prividex.Code.Common.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Modules.UI.Auction.Instance;

namespace Prividex.Code.Modules.UI.Auction.Instance.NewLotContent
{
    internal class AuctionNewLotContentBindings : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI itemTitleField;
        
        /// <summary>
        /// The GameObject carrying the inventory's IItemContextButtonClickNotifier;
        /// AuctionNewLotContent subscribes to it once in Start.
        /// </summary>
        [SerializeField]
        private GameObject inventoryItemContextButtonClickNotifier;

        [SerializeField]
        private GameObject itemContainer;

        /// <summary>
        /// The lot count is reset by Clear to 1, with bounds 1 to 99.
        /// </summary>
        [SerializeField]
        private NumericStepper numberOfLotsStepper;

        [SerializeField]
        private CoinsMultiStepper startingBidCoinsMultiStepper;

        [SerializeField]
        private CoinsMultiStepper buyoutCoinsMultiStepper;

        [SerializeField]
        private CoinsMultiStepper bidStepCoinsMultiStepper;

        [SerializeField]
        private NumericStepper startingBidCrystalsStepper;

        [SerializeField]
        private NumericStepper buyoutCrystalsStepper;

        [SerializeField]
        private NumericStepper bidStepCrystalsStepper;

        [SerializeField]
        private TMP_Dropdown durationDropdown;

        [SerializeField]
        private GameObject taxCoinsMoneyDisplay;

        [SerializeField]
        private GameObject taxCrystalsMoneyDisplay;

        [SerializeField]
        private Button commitButton;

        [SerializeField]
        private Button clearButton;

        /// <summary>
        /// Shown only in crystal mode; activeIfCoinMode is the opposite set, and
        /// ProcessAuctionModel toggles both together.
        /// </summary>
        [SerializeField]
        private List<GameObject> activeIfPremiumMode;

        [SerializeField]
        private List<GameObject> activeIfCoinMode;

        [SerializeField]
        private GameObject inventoryControllerGameObject;

        internal TextMeshProUGUI ItemTitleField
        { get { return itemTitleField; } }

        /// <summary>
        /// Calls GetComponent on every access, so callers that keep a subscription should read this
        /// once.
        /// </summary>
        internal IItemContextButtonClickNotifier InventoryItemContextButtonClickNotifier
        { get { return inventoryItemContextButtonClickNotifier.GetComponent<IItemContextButtonClickNotifier>(); } }

        internal GameObject ItemContainer
        { get { return itemContainer; } }

        /// <summary>
        /// Both tax views are fetched through IGeneralMoneyView on each access and receive the same
        /// total tax.
        /// </summary>
        internal IGeneralMoneyView TaxCoinsMoneyDisplay
        { get { return taxCoinsMoneyDisplay.GetComponent<IGeneralMoneyView>(); } }

        internal IGeneralMoneyView TaxCrystalsMoneyDisplay
        { get { return taxCrystalsMoneyDisplay.GetComponent<IGeneralMoneyView>(); } }

        internal NumericStepper NumberOfLotsStepper
        {
            get { return numberOfLotsStepper; }
        }

        internal CoinsMultiStepper StartingBidCoinsMultiStepper
        {
            get { return startingBidCoinsMultiStepper; }
        }

        internal CoinsMultiStepper BuyoutCoinsMultiStepper
        {
            get { return buyoutCoinsMultiStepper; }
        }

        internal CoinsMultiStepper BidStepCoinsMultiStepper
        {
            get { return bidStepCoinsMultiStepper; }
        }

        internal NumericStepper StartingBidCrystalsStepper
        {
            get { return startingBidCrystalsStepper; }
        }

        internal NumericStepper BuyoutCrystalsStepper
        {
            get { return buyoutCrystalsStepper; }
        }

        internal NumericStepper BidStepCrystalsStepper
        {
            get { return bidStepCrystalsStepper; }
        }

        internal TMP_Dropdown DurationDropdown
        {
            get { return durationDropdown; }
        }

        internal Button CommitButton
        { get { return commitButton; } }

        internal Button ClearButton
        { get { return clearButton; } }

        internal List<GameObject> ActiveIfPremiumMode
        {
            get { return activeIfPremiumMode; }
        }

        internal List<GameObject> ActiveIfCoinMode
        {
            get { return activeIfCoinMode; }
        }

        /// <summary>
        /// Resolved on each access; AuctionNewLotContent sets RequestVariant and calls Reload
        /// through it.
        /// </summary>
        internal IInventoryController InventoryController
        {
            get { return inventoryControllerGameObject.GetComponent<IInventoryController>(); }
        }
    }
}
