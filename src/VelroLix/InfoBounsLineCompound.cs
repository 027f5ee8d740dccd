/*
 * Renders one bonus row: a level range, a hyphen and a percentage, all from localized labels. The
 * isLast flag switches every text to the profit colour and shows the extra profit objects.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class InfoBounsLineCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private Color _textRegularColor;
        [SerializeField]
        private Color _textProfitColor;
        [SerializeField]
        private GameObject[] _profitObjects;
        [SerializeField]
        private TextMeshProUGUI _valueText;
        [SerializeField]
        private TextMeshProUGUI _hyphenText;
        [SerializeField]
        private TextMeshProUGUI _percentText;

        internal void SetModel(PayBonuses.BonusCurrency model, bool isLast)
        {
            var localization = Convergence.Ask<IRawLocalizationDataProvider>();

            // A positive To gives a closed "from … to …" range; zero or negative gives an
            // open-ended "from …" label.
            _valueText.text = model.To > 0 ? $"{localization.GetLocalizedString("Auction.FindForm_levelFromLabel")} {model.From} {localization.GetLocalizedString("Auction.FindForm_levelToLabel")} {model.To}" : $"{localization.GetLocalizedString("Auction.FindForm_levelFromLabel")} {model.From}";

            _hyphenText.text = "-";
            _percentText.text = $"{localization.GetLocalizedString("Menu.slots")} {model.Value}%";

            _valueText.color = isLast ? _textProfitColor : _textRegularColor;
            _hyphenText.color = isLast ? _textProfitColor : _textRegularColor;
            _percentText.color = isLast ? _textProfitColor : _textRegularColor;

            // Every profit object is shown only for the last row and hidden otherwise.
            for(int i = 0; i < _profitObjects.Length; i++ )
                _profitObjects[i].SetActive(isLast);
        }
    }
}
