/*
 * Requests mail XML from the main host. It loads the mail config, loads the mail variables and
 * posts a letter with form parameters, and it logs any failure through one shared handler. The two
 * services are resolved only inside LoadMailConfigData, so that call has to come before the other
 * two.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Data.Item;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
    public class MailWriteLetterDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider;
        private IXmlLoader xmlProvider;
        
        /// <summary>
        /// Resolves the host-name and XML-loader services; the other fetch methods use these fields
        /// without resolving them.
        /// </summary>
        void InitProviders()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<IXmlLoader>();
        }

        public void LoadMailConfigData(Action<XDocument> handler)
        {
            InitProviders();
            
            // The path is appended directly to the host URL, so a base of "X/" gives
            // "X/srv/mail/config".
            xmlProvider.FetchAsync(
                $"{mainProvider.GetMainHostUrl()}srv/mail/config", 
                handler,
                HandleError,
                false);
        }
        
        /// <summary>
        /// Works only after LoadMailConfigData has filled the provider fields; before that they are
        /// null.
        /// </summary>
        public void LoadMailVars(Action<XDocument> handler)
        {
            xmlProvider.FetchAsync(
                $"{mainProvider.GetMainHostUrl()}game.php?mode=xml&flName=mail", 
                handler,
                HandleError,
                false);
        }

        /// <summary>
        /// Sends the parameters with the request and passes the handler only the root element of
        /// the reply, not the whole document.
        /// </summary>
        public void SendLetterRequest(Dictionary<string, string> parameters, Action<XElement> handler) {

            xmlProvider.FetchAsync(
                $"{mainProvider.GetMainHostUrl()}srv/mail/send",
                parameters,
                (XDocument xDocument) =>
                {
                    handler(xDocument.Root);
                },
                HandleError);
        }

        void HandleError(string error)
        {
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
