/*
 * Renders one bonus tier row from a BonusOffer as a level range label and a percentage value. An
 * empty To marks the open-ended tier. That tier shows only the lower bound, switches all three
 * labels to the special color and turns on its extra decoration.
 */
using System.Collections.Generic;
using System.Text;

using ZenbeRix.Common.Universal;
using TMPro;
using UnityEngine;

namespace ZenbeRix.PaymentBonuses.Scripts
{
    public class PayBonusesOfferRow : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _keyLabel;
        [SerializeField] private TextMeshProUGUI _midLabel;
        [SerializeField] private TextMeshProUGUI _valueLabel;
        [SerializeField] private Color _specialColor;
        [SerializeField] private List<GameObject> _specialDecor;
        
        private BonusOffer _model;

        public BonusOffer Model
        {
            get { return _model; }
            set
            {
                _model = value;
                StringBuilder builder = new StringBuilder();
                builder.Append(Shortcuts.Localization.GetLocalizedString("Auction.FindForm_levelFromLabel"));
                builder.Append(" ");
                builder.Append(_model.From);
                // For From 10 and an empty To, the key reads the localized from-prefix, a space
                // and 10. With To 20 it continues with a space, the to-prefix, a space and 20.
                if (string.IsNullOrEmpty(_model.To))
                {
                    _keyLabel.text = builder.ToString();
                     _keyLabel.color = _midLabel.color = _valueLabel.color = _specialColor;
                     _specialDecor.ForEach(d=>d.SetActive(true));
                }
                else
                {
                    builder.Append(" ");
                    builder.Append(Shortcuts.Localization.GetLocalizedString("Auction.FindForm_levelToLabel"));
                    builder.Append(" ");
                    builder.Append(_model.To);
                    _keyLabel.text = builder.ToString();
                }
                // The value label is the localized prefix, a space, Value and a percent sign.
                _valueLabel.text = Shortcuts.Localization.GetLocalizedString("Menu.slots") + " " + _model.Value + "%";
            }
        }
    }
}
