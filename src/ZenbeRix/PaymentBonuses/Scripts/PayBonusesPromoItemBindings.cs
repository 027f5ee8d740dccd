/*
 * Exposes the promo item view's serialized references read-only. These are a title, a time group
 * with its label, three item groups (guaranteed, one-of and chance) each paired with a caption
 * label, a money group with its amount label, and a description label. It holds no logic of its
 * own and only passes these references out through properties.
 */
using TMPro;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{    
    public class PayBonusesPromoItemBindings : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _titleLabel;
        /// <summary>
        /// The time group is a GameObject, so the whole countdown block can be shown or hidden
        /// apart from its label text.
        /// </summary>
        [SerializeField] private GameObject _timeGroup;
        [SerializeField] private TextMeshProUGUI _timeLabel;
        /// <summary>
        /// The item and money groups are Transforms, so they can act as parents for entries created
        /// under them.
        /// </summary>
        [SerializeField] private Transform _guaranteedItemsGroup;
        [SerializeField] private TextMeshProUGUI _guaranteedItemsLabel;
        [SerializeField] private Transform _oneOfItemsGroup;
        [SerializeField] private TextMeshProUGUI _oneOfItemsLabel;
        [SerializeField] private Transform _chanceItemsGroup;
        [SerializeField] private TextMeshProUGUI _chanceItemsLabel;
        [SerializeField] private Transform _moneyGroup;
        [SerializeField] private TextMeshProUGUI _moneyAmountLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        
        public TextMeshProUGUI TitleLabel => _titleLabel;

        public GameObject TimeGroup => _timeGroup;

        public TextMeshProUGUI TimeLabel => _timeLabel;

        public Transform GuaranteedItemsGroup => _guaranteedItemsGroup;

        public TextMeshProUGUI GuaranteedItemsLabel => _guaranteedItemsLabel;

        public Transform OneOfItemsGroup => _oneOfItemsGroup;

        public TextMeshProUGUI OneOfItemsLabel => _oneOfItemsLabel;

        public Transform ChanceItemsGroup => _chanceItemsGroup;

        public TextMeshProUGUI ChanceItemsLabel => _chanceItemsLabel;

        public Transform MoneyGroup => _moneyGroup;

        public TextMeshProUGUI MoneyAmountLabel => _moneyAmountLabel;

        public TextMeshProUGUI DescriptionLabel => _descriptionLabel;
    }
}
