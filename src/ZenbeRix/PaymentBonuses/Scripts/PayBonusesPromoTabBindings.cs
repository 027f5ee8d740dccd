/*
 * Holds inspector-assigned references for the promo tab: the container that receives promo cards,
 * the card prefab to clone and the separator prefab placed between cards.
 */
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesPromoTabBindings : MonoBehaviour
    {
        [SerializeField]
        private Transform _promoGroup;

        public Transform PromoGroup => _promoGroup;

        [SerializeField]
        private PayBonusesPromoItemController _promoItem;

        public PayBonusesPromoItemController PromoItem => _promoItem;

        [SerializeField]
        private GameObject _promoSeparatorItem;

        public GameObject PromoSeparatorItem => _promoSeparatorItem;
    }
}
