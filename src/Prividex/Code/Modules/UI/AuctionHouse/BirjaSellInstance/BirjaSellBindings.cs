/*
 * Holds the inspector-assigned references for the sell view and exposes them to BirjaSell through
 * read-only properties, so BirjaSell reads these references but never reassigns them.
 */
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.AuctionHouse.BirjaSellInstance
{
    internal class BirjaSellBindings : MonoBehaviour
    {
        [SerializeField] private AbstractItem item;
        /// <summary>
        /// After Setup exactly one of these two roots is active, depending on whether the lot is
        /// anonymous.
        /// </summary>
        [SerializeField] private GameObject buyerRoot;
        [SerializeField] private GameObject anonymousBuyerRoot;
        [SerializeField] private TextMeshProUGUI itemNameField;
        [SerializeField] private TextMeshProUGUI categoryField;
        /// <summary>
        /// Its design-time text is the nickname template that BirjaSell caches in Awake before
        /// replacing it.
        /// </summary>
        [SerializeField] private TextMeshProUGUI buyerNicknameField;
        /// <summary>
        /// moneyCoinsDisplay shows the deal sum and taxCoinsDisplay the tax, both in coins only.
        /// </summary>
        [SerializeField] private AbstractGeneralMoneyView moneyCoinsDisplay;
        [SerializeField] private AbstractGeneralMoneyView taxCoinsDisplay;
        [SerializeField] private NumericStepper qtyNumericStepper;
        [SerializeField] private Button commitButton;
        /// <summary>
        /// Setup invokes one of these two events: the remove event for fill-or-kill lots, the set
        /// event otherwise; a null event is skipped by the caller.
        /// </summary>
        [SerializeField] private UnityEvent onSetQuantityInteractivity;
        [SerializeField] private UnityEvent onRemoveQuantityInteractivity;

        internal AbstractItem Item { get => item; }
        internal GameObject BuyerRoot { get => buyerRoot; }
        internal GameObject AnonymousBuyerRoot { get => anonymousBuyerRoot; }
        internal TextMeshProUGUI ItemNameField { get => itemNameField; }
        internal TextMeshProUGUI CategoryField { get => categoryField; }
        internal TextMeshProUGUI BuyerNicknameField { get => buyerNicknameField; }
        internal AbstractGeneralMoneyView MoneyCoinsDisplay { get => moneyCoinsDisplay; }
        internal AbstractGeneralMoneyView TaxCoinsDisplay { get => taxCoinsDisplay; }
        internal NumericStepper QtyNumericStepper { get => qtyNumericStepper; }
        internal Button CommitButton { get => commitButton; }
        internal UnityEvent OnSetQuantityInteractivity { get => onSetQuantityInteractivity; }
        internal UnityEvent OnRemoveQuantityInteractivity { get => onRemoveQuantityInteractivity; }
    }
}
