/*
 * Holds the money tab's Inspector references and exposes each one through a read-only property of
 * the same name. Other code can read them but cannot reassign them. Nothing here sets text,
 * toggles objects or wires buttons. The fields fall into five groups in declaration order: the
 * wallets, the deposit form, the player's balance, the fees and the chief's buttons. Every field
 * is private and serialized, so a reference left empty in the Inspector compares equal to null
 * through its property.
 */
using Prividex.Code.Common.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Common.Scripts.DropDown;

namespace ZenbeRix.TownHall.Scripts.TownHallCoffers.TownHallCofferMoneyTab
{
    /// <summary>
    /// Inspector references of the coffers' money tab: the clan's and the player's money, the deposit (its kind, the
    /// coin and crystal steppers), the player's debt or prepayment (with its value texts, coloured by sign), the fees
    /// and the chief's buttons. The money objects carry a money view.
    /// </summary>
    public class TownHallCoffersMoneyBindings : MonoBehaviour
    {
        /// <summary>
        /// The clan wallet has a caption plus a separate label and money object for gold and for
        /// crystals.
        /// </summary>
        [SerializeField] private TextMeshProUGUI clanWalletLabel;
        [SerializeField] private TextMeshProUGUI clanWalletGoldMoneyLabel;
        [SerializeField] private GameObject clanWalletGoldMoney;
        [SerializeField] private TextMeshProUGUI clanWalletCrystalMoneyLabel;
        [SerializeField] private GameObject clanWalletCrystalMoney;
        /// <summary>
        /// The player's wallet has only its caption and the two money objects, with no per-kind
        /// labels.
        /// </summary>
        [SerializeField] private TextMeshProUGUI userWalletLabel;
        [SerializeField] private GameObject userWalletGoldMoney;
        [SerializeField] private GameObject userWalletCrystalMoney;

        [SerializeField] private TextMeshProUGUI addToBalanceLabel;
        /// <summary>
        /// The dropdown chooses the deposit's kind. Coins then take three steppers (gold, silver,
        /// copper), and crystals take one.
        /// </summary>
        [SerializeField] private DropDownCompound addToBalanceDropdown;
        [SerializeField] private NumericStepper goldNumericStepper;
        [SerializeField] private NumericStepper silverNumericStepper;
        [SerializeField] private NumericStepper copperNumericStepper;
        [SerializeField] private NumericStepper crystalNumericStepper;
        /// <summary>
        /// The deposit button's caption lives in its own label, so it can be set without searching
        /// the button's children.
        /// </summary>
        [SerializeField] private Button addToBalanceButton;
        [SerializeField] private TextMeshProUGUI addToBalanceButtonText;

        /// <summary>
        /// The balance group pairs a caption and container for gold with one for crystals.
        /// </summary>
        [SerializeField] private TextMeshProUGUI userBalanceLabel;
        [SerializeField] private TextMeshProUGUI userGoldMoneyLabel;
        [SerializeField] private GameObject userGoldMoneyContainer;
        /// <summary>
        /// Gv, Sv and Cv are declared between the gold label and container and the crystal ones,
        /// and Rv after the crystal ones. Nothing in this class sets their text or colour.
        /// </summary>
        [SerializeField] private TextMeshProUGUI gv;
        [SerializeField] private TextMeshProUGUI sv;
        [SerializeField] private TextMeshProUGUI cv;
        [SerializeField] private TextMeshProUGUI userCrystalMoneyLabel;
        [SerializeField] private GameObject userCrystalMoneyContainer;
        [SerializeField] private TextMeshProUGUI rv;

        /// <summary>
        /// Each fee has a caption and separate gold and crystal containers, so either kind can be
        /// shown or hidden on its own.
        /// </summary>
        [SerializeField] private TextMeshProUGUI entryFeeLabel;
        [SerializeField] private GameObject entryFeeGoldMoneyContainer;
        [SerializeField] private GameObject entryFeeCrystalMoneyContainer;
        [SerializeField] private TextMeshProUGUI monthlyFeeLabel;
        [SerializeField] private GameObject monthlyFeeGoldMoneyContainer;
        [SerializeField] private GameObject monthlyFeeCrystalMoneyContainer;

        /// <summary>
        /// Each of the chief's buttons is paired with its own text label, as with the deposit
        /// button.
        /// </summary>
        [SerializeField] private Button payersButton;
        [SerializeField] private TextMeshProUGUI payersButtonText;
        [SerializeField] private Button debtorsButton;
        [SerializeField] private TextMeshProUGUI debtorsButtonText;
        [SerializeField] private Button setFeeButton;
        [SerializeField] private TextMeshProUGUI setFeeButtonText;

        /// <summary>
        /// Expression-bodied getters read the field on every access, so a reference changed in the
        /// Inspector at run time shows up immediately.
        /// </summary>
        public TextMeshProUGUI ClanWalletLabel => clanWalletLabel;
        public TextMeshProUGUI ClanWalletGoldMoneyLabel => clanWalletGoldMoneyLabel;
        public GameObject ClanWalletGoldMoney => clanWalletGoldMoney;
        public TextMeshProUGUI ClanWalletCrystalMoneyLabel => clanWalletCrystalMoneyLabel;
        public GameObject ClanWalletCrystalMoney => clanWalletCrystalMoney;
        public TextMeshProUGUI UserWalletLabel => userWalletLabel;
        public GameObject UserWalletGoldMoney => userWalletGoldMoney;
        public GameObject UserWalletCrystalMoney => userWalletCrystalMoney;

        public TextMeshProUGUI AddToBalanceLabel => addToBalanceLabel;
        public DropDownCompound AddToBalanceDropdown => addToBalanceDropdown;
        public NumericStepper GoldNumericStepper => goldNumericStepper;
        public NumericStepper SilverNumericStepper => silverNumericStepper;
        public NumericStepper CopperNumericStepper => copperNumericStepper;
        public NumericStepper CrystalNumericStepper => crystalNumericStepper;
        public Button AddToBalanceButton => addToBalanceButton;
        public TextMeshProUGUI AddToBalanceButtonText => addToBalanceButtonText;

        public TextMeshProUGUI UserBalanceLabel => userBalanceLabel;
        public TextMeshProUGUI UserGoldMoneyLabel => userGoldMoneyLabel;
        public GameObject UserGoldMoneyContainer => userGoldMoneyContainer;
        /// <summary>
        /// These properties keep the fields' short names, only capitalized.
        /// </summary>
        public TextMeshProUGUI Gv => gv;
        public TextMeshProUGUI Sv => sv;
        public TextMeshProUGUI Cv => cv;
        public TextMeshProUGUI UserCrystalMoneyLabel => userCrystalMoneyLabel;
        public GameObject UserCrystalMoneyContainer => userCrystalMoneyContainer;
        public TextMeshProUGUI Rv => rv;

        public TextMeshProUGUI EntryFeeLabel => entryFeeLabel;
        public GameObject EntryFeeGoldMoneyContainer => entryFeeGoldMoneyContainer;
        public GameObject EntryFeeCrystalMoneyContainer => entryFeeCrystalMoneyContainer;
        public TextMeshProUGUI MonthlyFeeLabel => monthlyFeeLabel;
        public GameObject MonthlyFeeGoldMoneyContainer => monthlyFeeGoldMoneyContainer;
        public GameObject MonthlyFeeCrystalMoneyContainer => monthlyFeeCrystalMoneyContainer;

        /// <summary>
        /// Only the buttons are exposed here; whoever reads these bindings attaches their click
        /// handlers.
        /// </summary>
        public Button PayersButton => payersButton;
        public TextMeshProUGUI PayersButtonText => payersButtonText;
        public Button DebtorsButton => debtorsButton;
        public TextMeshProUGUI DebtorsButtonText => debtorsButtonText;
        public Button SetFeeButton => setFeeButton;
        public TextMeshProUGUI SetFeeButtonText => setFeeButtonText;
    }
}
