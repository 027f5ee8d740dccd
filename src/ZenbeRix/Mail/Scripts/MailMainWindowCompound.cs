/*
 * Keeps one child window at a time under the stage object and swaps between the letters list, the
 * letter writing form and the letter reader. Each Show method destroys whatever window is current,
 * then instantiates the mobile or desktop prefab according to ApplicationConfig.IsTouchMode and
 * passes the new window its starting data: a tab, a receiver or a letter model.
 */
using UnityEngine;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;

namespace ZenbeRix.Mail.Scripts
{
    public class MailMainWindowCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private GameObject stage; //--- родительский объект для размещения таблицы, формы
        
        [SerializeField] private GameObject lettersListDesktop, lettersListMobile; //--- Таблица в окне Писем
        [SerializeField] private GameObject writeLetterDesktop, writeLetterMobile; //--- Окно написания письма
        [SerializeField] private GameObject readLetterDesktop, readLetterMobile; //--- Окно чтения письма
        
        [SerializeField] private GameObject inventory; // ссылка на инвентарь

        private GameObject currentWindow;
        
        //--- инициализация
        void Start()
        {
            // When MailLettersListStarter calls ShowLettersListWindow right after opening this UI,
            // that window already exists by the time Start runs and is kept rather than replaced.
            if (currentWindow == null)
                ShowLettersListWindow();
        }

        /// <summary>
        /// Отобразить окно и таблицу Писем
        /// </summary>
        public void ShowLettersListWindow(LetterTabType tabType = LetterTabType.GETTED)
        {
            if (currentWindow != null)
            {
                // Unity's Destroy takes effect at the end of the frame, so the old and new windows
                // exist side by side until then.
                Destroy(currentWindow);
                currentWindow = null;
            }

            currentWindow = Instantiate(
                ApplicationConfig.IsTouchMode ? lettersListMobile : lettersListDesktop,
                stage.transform);
            
            currentWindow.GetComponent<MailLettersListCompound>().SetCurrentTab(tabType);
        }
        
        /// <summary>
        /// Отобразить окно и форму Написания письма
        /// </summary>
        public void ShowWriteLetterWindow(string receiver = "")
        {
            if (currentWindow != null)
            {
                Destroy(currentWindow);
                currentWindow = null;
            }
            
            
            
            // Handing the inventory to MailWriteLetterStarter lets MailLettersListStarter.Show
            // find it later and turn its CanvasGroup back on.
            Convergence.Ask<MailWriteLetterStarter>().Inventory = inventory;

            currentWindow = Instantiate(
                ApplicationConfig.IsTouchMode ? writeLetterMobile : writeLetterDesktop,
                stage.transform);
            
            currentWindow.GetComponent<MailWriteLetterCompound>().SetLetterForm(receiver);
        }

        /// <summary>
        /// Отобразить окно Чтения письма
        /// </summary>
        public void ShowReadLetterWindow(LetterModel model)
        {
            if (currentWindow != null)
            {
                Destroy(currentWindow);
                currentWindow = null;
            }

            currentWindow = Instantiate(
                ApplicationConfig.IsTouchMode ? readLetterMobile : readLetterDesktop,
                stage.transform);
            
            currentWindow.GetComponent<MailReadLetterCompound>().SetModel(model);
        }
    }
}
