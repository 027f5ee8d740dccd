/*
 * Builds mail-service request URLs on top of the main host URL and fetches them as XML through the
 * shared XmlDataProvider, handing results to caller callbacks. Both providers are looked up from
 * Convergence in InitProviders, and only LoadMailConfigData calls it, so it must run before any
 * other request method or their provider fields are still null. Letter loading reshapes the
 * response and deserializes it into LetterData2, while the other requests pass the response root
 * on unchanged. All requests share HandleError as their failure callback.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Xml;
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using Prividex.Code.Common.Interfaces;
using UnityEngine;

namespace ZenbeRix.Mail.Scripts
{
    public class MailReadLetterDataProvider : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Set only by InitProviders; every request puts this provider's main host URL in front of
        /// its path.
        /// </summary>
        private IMainHostNameProvider mainProvider;
        private XmlDataProvider xmlProvider;


        // -------------------------------------------------------
        private void InitProviders()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        // -------------------------------------------------------
        public void LoadMailConfigData(Action<XDocument> handler)
        {
            InitProviders();
            // The config response reaches the handler as the whole document, while the other
            // requests pass only its root element.
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/mail/config", handler, HandleError, false);
        }

        // -------------------------------------------------------
        public void LoadLetterData(LetterModel model, Action<LetterData> handler)
        {
            var documentUrl = "";
            // Received and sent letters come from different endpoints; for any other tab type the
            // path stays empty and the bare host URL is fetched.
            if (model.TabType == LetterTabType.GETTED)
            {
                documentUrl = "srv/mail/get?id=" + model.Id;
            }
            else if (model.TabType == LetterTabType.SENDED)
            {
                documentUrl = "srv/mail/sends_mail?mode=get_smail&id=" + model.Id;
            }

            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + documentUrl,
            delegate(XDocument xDocument)
            {
                // The response root is nested under a new falseroot element, so the whole response
                // sits one level inside the element the serializer reads for LetterData2; only its
                // Data is passed to the handler.
                var xDocumentMaiLetter = new XDocument();
                var falseRoot = new XElement("falseroot");
                falseRoot.Add(xDocument.Root);
                xDocumentMaiLetter.Add(falseRoot);
                var newLetter = (LetterData2)new XmlSerializer(typeof(LetterData2)).Deserialize(xDocumentMaiLetter.CreateReader());
                handler(newLetter.Data);
            }, HandleError, false);
        }

        // -------------------------------------------------------
        public void AddContactRequest(string parametr, Action<XElement> handler)
        {
            // The nick is appended URL-escaped.
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=add_note&friend_nick=" + Uri.EscapeDataString(parametr),
            delegate(XDocument xDocument)
            {
                handler(xDocument.Root);
            }, HandleError, false);
        }

        // -------------------------------------------------------
        public void ReturnLetterRequest(int id, Action<XElement> handler)
        {
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/mail/retrieve?id=" + id,
            delegate(XDocument xDocument)
            {
                handler(xDocument.Root);
            }, HandleError, false);
        }

        // -------------------------------------------------------
        public void GetAttachRequest(int id, Action<XElement> handler)
        {
            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + "srv/mail/empty?id=" + id,
            delegate(XDocument xDocument)
            {
                handler(xDocument.Root);
            }, HandleError, false);
        }

        // -------------------------------------------------------
        public void DeleteLetterRequest(LetterModel model, Action<XElement> handler)
        {
            var documentUrl = "";
            if (model.TabType == LetterTabType.GETTED)
            {
                documentUrl = "srv/mail/delete?id=" + model.Id;
            }
            else if (model.TabType == LetterTabType.SENDED)
            {
                // Sent letters are deleted through an ids parameter with braces around the id,
                // e.g. Id 42 gives delete_sends?ids={42}.
                documentUrl = "srv/mail/delete_sends?ids={" + model.Id + "}";
            }

            xmlProvider.FetchAsync(mainProvider.GetMainHostUrl() + documentUrl,
            delegate(XDocument xDocument)
            {
                handler(xDocument.Root);
            }, HandleError, false);
        }

        // -------------------------------------------------------
        private void HandleError(string error)
        {
            // Every request uses this as its error callback, and it only logs the message.
            Debug.LogError("XML document  failed to load, sorry. " + error);
        }
    }
}
