/*
 * Fills two text rows from payment and timeout models, using localized templates fetched from the
 * localization provider found through Convergence. Both rows are upper-cased after placeholder
 * substitution.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using TMPro;
using UnityEngine;

namespace VelroLix
{
    public class BonusesResetInfoCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _row1Text;
        [SerializeField]
        private TextMeshProUGUI _row2Text;

        internal void SetModel(PayBonuses.Money lastPayment, PayBonuses.Timeout timeout)
        {
            var localization = Convergence.Ask<IRawLocalizationDataProvider>();

           _row1Text.text = 
              $"{localization.GetLocalizedString("formManager.donate_last_pay").Replace("%NUM%", lastPayment.Count.ToString()).ToUpper()}";

            // Count is read as seconds and split into days, hours within the day and minutes
            // within the hour; for an integer 90061 this gives 1 day, 1 hour, 1 minute.
            _row2Text.text =
                $"{localization.GetLocalizedString("formManager.donate_progress_reset").Replace("%TIME%", $"{timeout.Count / 24 / 60 / 60}{localization.GetLocalizedString("hint.expire_days2")}{((timeout.Count / 60) / 60) % 24}" + $"{localization.GetLocalizedString("hint.expire_hours2")}{(timeout.Count / 60) % 60}" + $"{localization.GetLocalizedString("hint.expire_minutes2") }").ToUpper()}";
        }
    }
}
