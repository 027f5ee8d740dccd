/*
 * Shows one letter in the mail window, either opening a new window or reusing an existing one. A
 * new window comes from the UI manager; otherwise the MailMainWindowCompound already registered
 * with Convergence is asked to show the letter.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
    public class MailReadLetterStarter : ConvergedMonoBehaviour
    {
        private IUiManager uiManager;
        private GameObject ReadLetter;
        
        // ------------------------------------------------------------
        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
        }
        
        // ------------------------------------------------------------
        public void Show(bool isNew, LetterModel model)
        {
            if (isNew)
            {
                // uiManager is set in Start, so this branch needs Start to have run; ReadLetter
                // keeps only the most recently opened window.
                ReadLetter = uiManager.OpenArbitraryUi(Uis.MailReadLetterWindow);
                ReadLetter.GetComponent<MailMainWindowCompound>().ShowReadLetterWindow(model);
            }
            else
                Convergence.Ask<MailMainWindowCompound>().ShowReadLetterWindow(model);
        }
    }
}
