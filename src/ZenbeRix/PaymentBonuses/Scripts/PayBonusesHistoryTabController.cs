/*
 * Runs the payment history tab. Column headers are localized on Start, every enable asks the owner
 * for fresh data through OnAskModel, and assigning Model rebuilds the row list from scratch.
 */
using System;
using System.Collections.Generic;
using ZenbeRix.Common.Universal;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts 
{
    public class PayBonusesHistoryTabController : MonoBehaviour
    {
        public Action OnAskModel; 
        
        private List<PayBonusesHistoryItem> _items = new List<PayBonusesHistoryItem>();
        private HistoryRoot _model;
        [SerializeField] private PayBonusesHistoryTabBindings _bindings;

        public HistoryRoot Model
        {
            get { return _model; }
            set
            {
                _model = value;
                UpdateView();
            }
        }

        private void Start()
        {
            _bindings.DateTitleLabel.text = Shortcuts.Localization.GetLocalizedString("formManager.date");
            _bindings.TimeTitleLabel.text = Shortcuts.Localization.GetLocalizedString("formManager.time");
            _bindings.PaySystemTitleLabel.text = Shortcuts.Localization.GetLocalizedString("formManager.pay_system");
            _bindings.PaySummTitleLabel.text = Shortcuts.Localization.GetLocalizedString("formManager.pay_sum");
        }

        private void OnEnable()
        {
            // This fires on each enable, so switching back to the tab reloads history, and nothing
            // happens if no owner has set the callback.
            OnAskModel?.Invoke();
        }

        private void UpdateView()
        {
            // Previous rows are destroyed and forgotten before rebuilding, so repeated updates do
            // not accumulate rows.
            _items.ForEach(i=>Destroy(i.gameObject));
            _items.Clear();
            
            int count = Model.Pays.Count;
            for (int i = 0; i < count; i++)
            {
                PayBonusesHistoryItem item = Instantiate(_bindings.ItemPrototype, _bindings.ItemsGroup);
                item.Model = Model.Pays[i];
                // Even indices get a background: rows 0, 2 and 4 are shaded while 1, 3 and 5 are
                // not, which gives alternating stripes.
                item.SetBg(i % 2 == 0);
                _items.Add(item);
            }
        }
    }
}
