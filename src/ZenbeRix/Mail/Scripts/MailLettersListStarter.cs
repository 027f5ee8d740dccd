using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Стартер для окна входящих Писем
    /// </summary>
    public class MailLettersListStarter : ConvergedMonoBehaviour
    {
        private IUiManager uiManager;
        private GameObject LettersListWindow;

        // Use this for initialization
        void Start ()
        {
            // The UI manager is only assigned in Start, so Show must not be called before Start
            // has run.
            uiManager = Convergence.Ask<IUiManager>();
        }
        
        /// <summary>
        /// Показать окно входящих писем
        /// </summary>
        /// <param name="isNew">Открываем окно писем (почты) в первый раз (за сессию)</param>
        /// <param name="tabType">Таб, который будет отображен первым</param>
        public void Show(bool isNew, LetterTabType tabType = LetterTabType.GETTED)
        {
            if (isNew)
            {
                // A first opening creates the window through the UI manager; later calls reuse the
                // existing instance found through Convergence.
                LettersListWindow = uiManager.OpenArbitraryUi(Uis.MailMainWindow);
                LettersListWindow.GetComponent<MailMainWindowCompound>().ShowLettersListWindow(tabType);
            }
            else
            {
                var mainCompoundInstance = Convergence.Ask<MailMainWindowCompound>();
                if (mainCompoundInstance != null)
                    mainCompoundInstance.ShowLettersListWindow(tabType);
            }
            
            //если закрошилось на секунду замедление при открытии письма то решается это поиском и активацией инвентаря тут
            var writeStarter = Convergence.Ask<MailWriteLetterStarter>();
            // Turns the inventory's CanvasGroup back on when a write starter has an inventory
            // attached.
            if (writeStarter != null && writeStarter.Inventory != null)
                writeStarter.Inventory.GetComponent<CanvasGroup>().enabled = true;
        }
    }
}
