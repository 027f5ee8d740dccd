/*
 * Handles the Escape key, which Android reports for the back button. Once the ready notifier
 * fires, it caches the UI manager and registers a per-frame check with the update registry. A
 * press closes the current UI instance if any is open; otherwise, on Android only, it asks in a
 * yes/no window whether to quit.
 */
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.YesNoWindow;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.MyUpdate.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.MobileButtonsHandling
{
    public partial class BackButtonController : ConvergedMonoBehaviour
    {
        IUiManager uiManager;

        void Start()
        {
            // uiManager stays null until this event fires, so the update callback is not
            // registered before then.
            Convergence.Ask<IOnAllReadyNotifier>().OnAllReady += HandleAllReady;
        }

        void HandleAllReady()
        {
            uiManager = Convergence.Ask<IUiManager>();

            // Registering only after uiManager is cached keeps MyUpdate from ever reading it as
            // null.
            Convergence.Ask<IMyUpdateRegistry>().RegisterUpdateFunction(MyUpdate);
        }

        void MyUpdate()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                if (uiManager.IsAnyUiOpen())
                {
                    uiManager.CloseCurrentUiInstance();
                }
                else if (Application.platform == RuntimePlatform.Android)
                {
                    var localizationDataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
                    string exitQuestion = localizationDataProvider.GetLocalizedString("common.exit_game");
                    string yesText = localizationDataProvider.GetLocalizedString("buttons.follow");
                    string noText = localizationDataProvider.GetLocalizedString("buttons.close");
                    // Yes calls Application.Quit directly, while No has no callback.
                    Convergence.Ask<IYesNoWindow>().Show(exitQuestion, yesText, noText, Application.Quit, null);
                }
            }
        }
    }
}
