/*
 * Asks the user to confirm wiping every setting: it reads localized prompt and button texts, then
 * opens a yes/no window whose yes action deletes all settings and whose no action does nothing.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.Settings;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using UnityEngine;
using UnityEngine.UI;
using com.rensavik.Unity.Convergence.Abstractions;
using com.rensavik.Unity.Converged;

namespace Prividex.Code.Modules.UI.Settings
{
    class ResetAllSettings : ConvergedMonoBehaviour
    {
        public void ResetAll()
        {
            var rawLocalizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
            var yesNoWindow = Convergence.Ask<IYesNoWindow>();

            string message = rawLocalizationDataProvider.GetLocalizedString("common.OptionsModel_reset_message");
            string yes = rawLocalizationDataProvider.GetLocalizedString("buttons.yes");
            string no = rawLocalizationDataProvider.GetLocalizedString("buttons.no");
            ISettings settings = Convergence.Ask<ISettings>();
            // The settings service is looked up before the window opens, so the yes callback is
            // bound to that instance's DeleteAll.
            yesNoWindow.Show(message, yes, no, settings.DeleteAll, () => { });
        }
    }
}
