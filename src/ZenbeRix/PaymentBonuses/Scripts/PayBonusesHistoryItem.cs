/*
 * Shows one payment history row with the date, time, payment system and sum from a Pay model, plus
 * an optional background for striped lists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesHistoryItem : MonoBehaviour
    {
        private Pay _model;
        [SerializeField] private Image _backgroundImage;
        [SerializeField] private TextMeshProUGUI _dateLabel;
        [SerializeField] private TextMeshProUGUI _timeLabel;
        [SerializeField] private TextMeshProUGUI _paySystemLabel;
        [SerializeField] private TextMeshProUGUI _paySummLabel;

        public Pay Model
        {
            get { return _model; }
            set
            {
                _model = value;
                UpdateView();
            }
        }

        public void SetBg(bool value)
        {
            _backgroundImage.enabled = value;
        }

        private void UpdateView()
        {
            // Date must contain at least one space. The segment before the first space fills the
            // date label and the segment after it fills the time label.
            var dateSplit = Model.Date.Split(' ');
            _dateLabel.text = dateSplit[0];
            _timeLabel.text = dateSplit[1];
            _paySystemLabel.text = Model.Name;
            _paySummLabel.text = Model.Sum;
        }
    }
}
