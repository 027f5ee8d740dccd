using UnityEngine;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using System;
using System.Collections.Generic;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Utils;

#pragma warning disable 0169, 0168, 0414, 0162, 0219, 0649, 0618

namespace ZenbeRix.Mail.Scripts
{
    /// <summary>
    /// Класс, управляющий запросами данных в окно Писем
    /// </summary>
    public class MailLettersListDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider = null;
        private IXmlLoader xmlProvider = null;

        /// <summary>
        /// Код, обеспечивающий получение ссылок на объекты XmlLoader, MainHostUrl
        /// </summary>
        private void InitProviders()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<IXmlLoader>();
        }
        
        /// <summary>
        /// Загрузить данные входящих писем
        /// </summary>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void LoadGettedLettersData(Action<MailGettedListDataRoot> handler)
        {
            // Providers are fetched here on each load; the empty and delete requests below
            // call no InitProviders of their own, so one of the load methods must have run first
            // or those calls meet null fields.
            InitProviders(); //--- инициализируем ссылки
            
            //Вызываем запрос данных, который вернет соответсвующий документ
            xmlProvider.FetchAsync(
                url: mainProvider.GetMainHostUrl() + "srv/mail/list",
                handler: (xDocument) =>
                {
                    // The raw root element is passed through; deserialization into
                    // MailGettedListDataRoot happens asynchronously and the caller's handler
                    // receives the typed result.
                    XmlSerialization.DeserializeAsync(element: xDocument.Root, outputCallback: handler);
                },
                errorHandler: HandleError);
        }
        
        /// <summary>
        /// Загрузить данные отправленных писем
        /// </summary>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void LoadSendedLettersData(Action<MailSendedListDataRoot> handler)
        {
            InitProviders(); //--- инициализируем ссылки
            
            //Вызываем запрос данных, который вернет соответсвующий документ
            xmlProvider.FetchAsync(
                url: mainProvider.GetMainHostUrl() + "srv/mail/sends_mail?mode=list",
                handler: (xDocument) =>
                {
                    XmlSerialization.DeserializeAsync(xDocument.Root, handler);
                },
                errorHandler: HandleError);
        }

        /// <summary>
        /// Отправить на сервер запрос очистки тела письма
        /// </summary>
        /// <param name="ids">Список ID писем</param>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void EmptyLettersRequest(List<int> ids, Action<XElement> handler)
        {
            //Проверяем размер обработанных ids
            if (ids.Count <= 500)
            {
                // Up to 500 ids go in a single request, and only this final request invokes the
                // caller's handler with the server reply.
                xmlProvider.FetchAsync(
                    url: mainProvider.GetMainHostUrl() + "srv/mail/empty_all?ids=" + GetStringIds(ids),
                    handler: (xDocument) =>
                    {
                        // The reply root is handed over as is; its contents are left to the
                        // handler.
                        handler.Invoke(xDocument.Root);
                    },
                    errorHandler: HandleError);
            }
            else
            {
                //Делаем запрос по 500 сообщений
                xmlProvider.FetchAsync(
                    url: mainProvider.GetMainHostUrl() + "srv/mail/empty_all?ids=" + GetStringIds(ids.GetRange(0,500)),
                    handler: (xDocument) =>
                    {
                        // The callback recurses with the same list, which by then holds only the
                        // ids not yet sent. The caller's handler therefore runs once, after the
                        // last batch. Example: 1200 ids become batches of 500, 500 and 200.
                        EmptyLettersRequest(ids, handler);
                    },
                    errorHandler: HandleError);
                
                // This trim runs right after the request is queued, before its reply arrives, so
                // the recursive call in the callback sees the shortened list. The caller's list is
                // modified in place.
                ids.RemoveRange(0, 500);
            }
        }
        
        /// <summary>
        /// Отправить на сервер запрос удаления полученных писем
        /// </summary>
        /// <param name="ids">Список ID писем</param>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void DeleteGettedLettersRequest(List<int> ids, Action<XElement> handler)
        {
            //Проверяем размер обработанных ids
            if (ids.Count <= 500)
            {
                // Same batching scheme as EmptyLettersRequest, against the received-letters delete
                // endpoint.
                xmlProvider.FetchAsync(
                    url: mainProvider.GetMainHostUrl() + "srv/mail/delete_all?ids=" + GetStringIds(ids),
                    handler: (xDocument) =>
                    {
                        handler.Invoke(xDocument.Root);
                    },
                    errorHandler: HandleError);
            }
            else
            {
                //Формируем строку ids, ограниченную по 500
                //Вызываем запрос удаления писем с переданными ids
                xmlProvider.FetchAsync(
                    url: mainProvider.GetMainHostUrl() + "srv/mail/delete_all?ids=" + GetStringIds(ids.GetRange(0, 500)),
                    handler: (xDocument) =>
                    {
                        // Recursion on the already-trimmed list; the handler is reached only after
                        // the last batch of 500 or fewer.
                        DeleteGettedLettersRequest(ids, handler);
                    },
                    errorHandler: HandleError);
                
                //Удаляем первые 500 элементов из ids
                ids.RemoveRange(0, 500);
            }
        }
        
        /// <summary>
        /// Отправить на сервер запрос удаления отправленных писем
        /// </summary>
        /// <param name="ids">Список ID писем</param>
        /// <param name="handler">Делегат метода, обрабатывающего полученный в результате запроса документ</param>
        public void DeleteSendedLettersRequest(List<int> ids, Action<XElement> handler)
        {
            //Проверяем размер обработанных ids
            if (ids.Count <= 500)
            {
                //Вызываем запрос удаления писем с переданными ids
                xmlProvider.FetchAsync(
                    url: mainProvider.GetMainHostUrl() + "srv/mail/delete_sends?ids=" + GetStringIds(ids),
                    handler: (xDocument) =>
                    {
                        // Only the final batch, or a single request, reaches the caller's handler.
                        handler.Invoke(xDocument.Root);
                    },
                    errorHandler: HandleError);
            }
            else
            {
                //Формируем строку ids, ограниченную по 500
                //Вызываем запрос удаления писем с переданными ids
                xmlProvider.FetchAsync(
                    url: mainProvider.GetMainHostUrl() + "srv/mail/delete_sends?ids=" + GetStringIds(ids.GetRange(0, 500)),
                    handler: (xDocument) =>
                    {
                        // Recursion continues with whatever remains once the first 500 ids were
                        // removed below.
                        DeleteSendedLettersRequest(ids, handler);
                    },
                    errorHandler: HandleError);
                
                //Удаляем первые 500 элементов из ids
                ids.RemoveRange(0, 500);
            }
        }
        
        /// <summary>
        /// Преобразование списка интов в строку для передачи на сервер
        /// </summary>
        /// <param name="ids">Список ID писем</param>
        /// <returns></returns>
        private string GetStringIds(List<int> ids)
        {
            // Produces a brace-wrapped, comma-separated list. Example: [3, 7, 12] becomes
            // "{3,7,12}".
            string stringIds = "{";
            foreach (int id in ids)
            {
                stringIds += (id.ToString() + ",");
            }

            // Drops the trailing comma. With an empty list the lone "{" is removed instead, giving
            // "}".
            stringIds = stringIds.Substring(0, stringIds.Length - 1) + "}";
            return stringIds;
        }

        /// <summary>
        /// Обработчик ошибки запроса данных
        /// </summary>
        /// <param name="error">Текст ошибки</param>
        private void HandleError(string error)
        {
            // Failures are only logged, so the caller's handler never runs for a failed request or
            // any later batch.
            Debug.LogError("XML document  failed to load, sorry. " + error);
            return;
        }
    }
}
