using UnityEngine;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using System;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Utils;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Класс, управляющий запросами данных в окно Телефонной книги
    /// </summary>
    public class MailNameBookDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider = null;
        private IXmlLoader xmlProvider = null;

        /// <summary>
        /// Код, обеспечивающий получение ссылок на объекты XmlLoader, MainHostUrl
        /// </summary>
        private void InitProviders()
        {
            // Called only from LoadNameBookData, so the add and delete requests rely on a prior
            // load having set the providers.
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<IXmlLoader>();
        }
        
        /// <summary>
        /// Загрузить данные телефонной книги
        /// </summary>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void LoadNameBookData(Action<MailNameBookDataRoot> handler)
        {
            InitProviders(); //--- инициализируем ссылки
            
            //Вызываем запрос данных, который вернет соответсвующий документ
            xmlProvider.FetchAsync(
                url: mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=list",
                handler: (xDocument) =>
                {
                    XmlSerialization.DeserializeAsync(element: xDocument.Root, outputCallback: handler);
                },
                errorHandler: HandleError);
        }


        /// <summary>
        /// Запрос на добавление Контакта в телефонную книгу
        /// </summary>
        /// <param name="parametr">Никнейм Контакта</param>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void AddContactRequest(string parametr, Action<XElement> handler)
        {
            xmlProvider.FetchAsync(
                url: mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=add_note&friend_nick=" + Uri.EscapeDataString(parametr),
                handler: (xDocument) =>
                {
                    handler.Invoke(xDocument.Root);
                },
                errorHandler: HandleError);
        }

        /// <summary>
        /// Запрос на удаление контакта из телефонной книги
        /// </summary>
        /// <param name="parametr">id удаляемого контакта</param>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void DeleteContactRequest(string parametr, Action handler)
        {
            xmlProvider.FetchAsync(                     
                url: mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=del_note&friend_id=" + parametr,
                handler: (xDocument) =>
                {
                    // The reply document is ignored; the handler only signals that the request
                    // completed.
                    handler.Invoke();
                },
                errorHandler: HandleError);
        }
        
        /// <summary>
        /// Обработчик ошибки запроса данных
        /// </summary>
        /// <param name="error">Текст ошибки</param>
        private void HandleError(string error)
        {
            // Errors are logged only, so handlers never run for a failed request.
            Debug.LogError("XML document  failed to load, sorry. " + error);
            return;
        }
    }
}
