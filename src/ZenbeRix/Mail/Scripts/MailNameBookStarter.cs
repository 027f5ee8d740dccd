using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Стартер для телефонной книжки
    /// </summary>
    public class MailNameBookStarter : ConvergedMonoBehaviour
    {
        private IUiManager uiManager;
        private GameObject NameBook;
        
        // Use this for initialization
        void Start ()
        {
            uiManager = Convergence.Ask<IUiManager>();
        }
        
        /// <summary>
        /// Открыть телефонную книжку для выбора кому будет отправлено письмо
        /// </summary>
        public void Show(System.Action<ContactModel> selectHandler)
        {
            // Show is expected to be called after Start, which assigns uiManager.
            NameBook = uiManager.OpenArbitraryUi(Uis.MailNameBook);
            NameBook.GetComponent<MailNameBookCompound>().ContactSelectHandler = selectHandler;
        }

        public void Close()
        {
            uiManager.CloseUiInstance(NameBook);
            // The instance is closed through the UI manager and then destroyed here.
            Destroy(NameBook);
        }
    }
}
