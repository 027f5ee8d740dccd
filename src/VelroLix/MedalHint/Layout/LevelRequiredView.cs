/*
 * Hint layout row showing the level needed to buy a medal, shown only while the medal can be
 * bought, is not yet passed and the hint is not read-only.
 */
namespace VelroLix.MedalHint.Layout {
    using UnityEngine;
    using com.rensavik.Unity.Converged;
    using Prividex.Code.Common.Interfaces;
    using VelroLix.Rewards;
    using VelroLix.Rewards.MedalHint.Layout.Interfaces;
    using TMPro;

    public class LevelRequiredView : ConvergedMonoBehaviour, IHintLayoutView {

        [SerializeField]
        private RectTransform _selftRectTransform;
        [SerializeField]
        private TextMeshProUGUI _text;

        public Vector2 SetModel(Medal medal, bool readOnly) {
            gameObject.SetActive(medal.CanBeBought && !readOnly && !medal.HasPassed);
            // When hidden it reports its width with zero height so the hint layout reserves no
            // vertical space for it; otherwise it fills the label, for example the localized label
            // followed by 12, and returns its full size.
            if(!medal.CanBeBought || readOnly || medal.HasPassed)
                return new Vector2(_selftRectTransform.rect.size.x, 0);
            _text.text = "{0} {1}".Fmt(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("hint.HintMedal_buyLevelLabel"), medal.BuyLevel);

            return _selftRectTransform.rect.size;
        }
    }
}
