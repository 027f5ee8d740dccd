/*
 * Exposes the history tab's serialized UI references read-only: four column header labels, the
 * container that receives payment rows, and the row prototype that is cloned for each payment.
 */
using TMPro;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesHistoryTabBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _dateTitleLabel;
        [SerializeField] private TextMeshProUGUI _timeTitleLabel;
        [SerializeField] private TextMeshProUGUI _paySystemTitleLabel;
        [SerializeField] private TextMeshProUGUI _paySummTitleLabel;
        /// <summary>
        /// Payment rows are instantiated under this transform by the history tab controller.
        /// </summary>
        [SerializeField] private Transform _itemsGroup;
        [SerializeField] private PayBonusesHistoryItem _itemPrototype;
        public TextMeshProUGUI DateTitleLabel => _dateTitleLabel;

        public TextMeshProUGUI TimeTitleLabel => _timeTitleLabel;

        public TextMeshProUGUI PaySystemTitleLabel => _paySystemTitleLabel;

        public TextMeshProUGUI PaySummTitleLabel => _paySummTitleLabel;

        public Transform ItemsGroup => _itemsGroup;

        public PayBonusesHistoryItem ItemPrototype => _itemPrototype;
    }
}
