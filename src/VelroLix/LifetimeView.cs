/*
 * Shows a medal's remaining award time as localized text inside a hint layout. SetModel hides the
 * view when AwardTime is not above zero and returns the size to reserve, with zero height when
 * hidden. Update rewrites the text every frame from the stored medal.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using TMPro;
using VelroLix.Rewards;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;
using UnityEngine;

namespace VelroLix
{
    public class LifetimeView : ConvergedMonoBehaviour, IHintLayoutView
    {
        [SerializeField] private RectTransform _selfRectTransform;
        [SerializeField] private TextMeshProUGUI _text;

        private Medal _medal;
        IRawLocalizationDataProvider localization;

        public Vector2 SetModel(Medal medal, bool readOnly)
        {
            _medal = medal;
            gameObject.SetActive(medal.AwardTime > 0);
            updateText();
            return new Vector2(_selfRectTransform.rect.width, medal.AwardTime > 0 ? _selfRectTransform.rect.height : 0);
        }

        private void updateText()
        {
            // Resolved on first use and kept for later frames.
            if (localization == null)
                localization = Convergence.Ask<IRawLocalizationDataProvider>();
            
            string times = "";
            // The time is treated as seconds and split into the two largest units; the tests are
            // strict, so exactly 86400 uses the hours branch and exactly 3600 the minutes branch.
            if (_medal.AwardTime > 24 * 60 * 60)
            {
                times = $"{_medal.AwardTime / 60 / 60 / 24}{localization.GetLocalizedString("hint.expire_days2")}" 
                        + $" {(_medal.AwardTime / 60 / 60) % 24}{localization.GetLocalizedString("hint.expire_hours2")}";
            }
            else if (_medal.AwardTime > 60 * 60)
            {
                times = $"{_medal.AwardTime / 60 / 60}{localization.GetLocalizedString("hint.expire_hours2")}" 
                        + $" {(_medal.AwardTime / 60) % 60}{localization.GetLocalizedString("hint.expire_minutes2")}";
            }
            else
            {
                times = $"{_medal.AwardTime / 60}{localization.GetLocalizedString("hint.expire_minutes2")}" 
                        + $" {_medal.AwardTime % 60}{localization.GetLocalizedString("hint.expire_seconds2")}";
            }
            // The formatted time replaces the %EXPIR% placeholder in the localized template.
            _text.text = localization.GetLocalizedString("hint.expire_time").Replace("%EXPIR%", times);
        }

        void Update() => updateText();
    }
}
