/*
 * Holds the scene references of the payment bonuses' common tab and exposes each one as a
 * read-only property, so the controller can read them but not reassign them. The prototypes are
 * cloned under their groups: one bonus-amount button per bonus into the buttons group, and one
 * offer row per offer into the offers group.
 */
using Prividex.Code.Modules.UI.Purchasing;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    /// <summary>
    /// Scene references for the common tab: the texts of the payments data, a button per bonus amount with the
    /// chosen bonus's text and items, the offers' table, the pay button and the rows of the store's products.
    /// </summary>
    public class PayBonusesCommonBindings : MonoBehaviour
    {
        /// <summary>
        /// Texts the view fills from the model's description, its real-money count and its last
        /// payment count.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        [SerializeField] private TextMeshProUGUI _moneyRealLabel;
        [SerializeField] private TextMeshProUGUI _lastPaymentLabel;
        [SerializeField] private TextMeshProUGUI _wipeDateValueLabel;
        [SerializeField] private PayBonusesSummButton _summButtonPrototype;
        [SerializeField] private Transform _summButtonsGroup;
        /// <summary>
        /// Shows the text of the chosen amount's bonus; that bonus's items are placed under the
        /// group below.
        /// </summary>
        [SerializeField] private TextMeshProUGUI _bonusTextLabel;
        [SerializeField] private Transform _bonusItemsGroup;
        [SerializeField] private PayBonusesOfferRow _offerRowPrototype;
        [SerializeField] private Transform _offersGroup;
        /// <summary>
        /// The view hides this pay button on a mobile platform.
        /// </summary>
        [SerializeField] private Button _openPaySystemButton;
        /// <summary>
        /// Store product prototype and two row transforms for the mobile offers.
        /// </summary>
        [SerializeField] private PurchasingProductItem _mobileOfferPrototype;
        [SerializeField] private Transform _mobileOffersRow1;
        [SerializeField] private Transform _mobileOffersRow2;

        public TextMeshProUGUI DescriptionLabel => _descriptionLabel;
        public TextMeshProUGUI MoneyRealLabel => _moneyRealLabel;
        public TextMeshProUGUI LastPaymentLabel => _lastPaymentLabel;
        public TextMeshProUGUI WipeDateValueLabel => _wipeDateValueLabel;
        public PayBonusesSummButton SummButtonPrototype => _summButtonPrototype;
        public Transform SummButtonsGroup => _summButtonsGroup;
        public TextMeshProUGUI BonusTextLabel => _bonusTextLabel;
        public Transform BonusItemsGroup => _bonusItemsGroup;
        public PayBonusesOfferRow OfferRowPrototype => _offerRowPrototype;
        public Transform OffersGroup => _offersGroup;
        public Button OpenPaySystemButton => _openPaySystemButton;
        public PurchasingProductItem MobileOfferPrototype => _mobileOfferPrototype;
        public Transform MobileOffersRow1 => _mobileOffersRow1;
        public Transform MobileOffersRow2 => _mobileOffersRow2;
    }
}
