/*
 * Holds the inspector-assigned references for the bid and buyout form and exposes them to
 * AuctionMakeBid read-only. The four mode groups are handed out as fresh copies, while the single
 * references are returned directly.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Prividex.Code.Modules.UI.AuctionHouse.MakeBid
{
    internal class AuctionMakeBidBindings : MonoBehaviour
    {
        /// <summary>
        /// AuctionMakeBid enables all four groups, then disables the group that doesn't match the
        /// bid or buyout mode and the one that doesn't match the currency.
        /// </summary>
        [SerializeField] private List<GameObject> activeIfBuyoutMode;
        [SerializeField] private List<GameObject> activeIfBidMode;
        [SerializeField] private List<GameObject> activeIfCoinsMode;
        [SerializeField] private List<GameObject> activeIfCrystalsMode;

        [SerializeField] private AbstractItem item;
        [SerializeField] private TextMeshProUGUI itemNameField;
        [SerializeField] private TextMeshProUGUI categoryField;
        [SerializeField] private TextMeshProUGUI sellerNicknameField;
        /// <summary>
        /// Each currency has its own bid and tax displays, and AuctionMakeBid writes only the pair
        /// for the auction's currency.
        /// </summary>
        [SerializeField] private AbstractGeneralMoneyView currentBidCoinsDisplay;
        [SerializeField] private AbstractGeneralMoneyView taxCoinsDisplay;
        [SerializeField] private AbstractGeneralMoneyView currentBidCrystalsDisplay;
        [SerializeField] private AbstractGeneralMoneyView taxCrystalsDisplay;
        /// <summary>
        /// Coin auctions use the multi stepper with long values, crystal auctions the numeric
        /// stepper with a step.
        /// </summary>
        [SerializeField] private CoinsMultiStepper coinsMultiStepper;
        [SerializeField] private NumericStepper crystalsNumericStepper;
        [SerializeField] private Button commitButton;


        /// <summary>
        /// ToList builds a new list on each access, so callers iterating with ForEach can't alter
        /// the serialized lists, at the cost of one allocation per call.
        /// </summary>
        internal List<GameObject> ActiveIfBuyoutMode { get => activeIfBuyoutMode.ToList(); }
        internal List<GameObject> ActiveIfBidMode { get => activeIfBidMode.ToList(); }
        internal List<GameObject> ActiveIfCoinsMode { get => activeIfCoinsMode.ToList(); }
        internal List<GameObject> ActiveIfCrystalsMode { get => activeIfCrystalsMode.ToList(); }

        internal AbstractItem Item { get => item; }
        internal TextMeshProUGUI ItemNameField { get => itemNameField; }
        internal TextMeshProUGUI CategoryField { get => categoryField; }
        internal TextMeshProUGUI SellerNicknameField { get => sellerNicknameField; }
        internal AbstractGeneralMoneyView CurrentBidCoinsDisplay { get => currentBidCoinsDisplay; }
        internal AbstractGeneralMoneyView CurrentBidCrystalsDisplay { get => currentBidCrystalsDisplay; }
        internal AbstractGeneralMoneyView TaxCoinsDisplay { get => taxCoinsDisplay; }
        internal AbstractGeneralMoneyView TaxCrystalsDisplay { get => taxCrystalsDisplay; }
        internal CoinsMultiStepper CoinsMultiStepper { get => coinsMultiStepper; }
        internal NumericStepper CrystalsNumericStepper { get => crystalsNumericStepper; }
        internal Button CommitButton { get => commitButton; }
    }
}
