/*
 * Lists every time bonus as a cloned promo card. When no model exists at Start, it raises
 * OnAskModel so an outside handler can supply one. Setting Model destroys earlier cards and
 * separators, then instantiates one card per TimeBonuses entry in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesPromoTabController : MonoBehaviour
    {
        [SerializeField]
        private PayBonusesPromoTabBindings _bindings;

        private PromoRoot _model;

        public PromoRoot Model
        {
            get => _model;
            set
            {
                _model = value;
                UpdateView();
            }
        }

        public Action OnAskModel;

        private List<PayBonusesPromoItemController> _promos = new List<PayBonusesPromoItemController>();
        private List<GameObject> _separators = new List<GameObject>();

        private void Start()
        {
            if (Model == null)
                OnAskModel?.Invoke();
        }

        private void UpdateView()
        {
            // Old cards and separators are destroyed before the new ones are built, so repeated
            // assignments do not stack duplicates in PromoGroup.
            _promos.ForEach(i => Destroy(i.gameObject));
            _promos.Clear();

            _separators.ForEach(i => Destroy(i));
            _separators.Clear();

            int length = Model.TimeBonuses.Count;
            for (int i = 0; i < length; i++)
            {
                var promo = Instantiate(_bindings.PromoItem, _bindings.PromoGroup);
                promo.Model = Model.TimeBonuses[i];
                _promos.Add(promo);

                // Separators go only between neighbouring cards, so three bonuses give three cards
                // and two separators.
                if (i < length - 1)
                    _separators.Add(Instantiate(_bindings.PromoSeparatorItem, _bindings.PromoGroup));
            }
        }
    }
}
