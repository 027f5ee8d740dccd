/*
 * Sends list, add and delete requests to a notebook endpoint on the main host, each through
 * XmlDataProvider.FetchAsync, with HandleError logging any failure. The list response is
 * deserialized into MailNameBookDataRoot. The add response is passed on as its root element, and
 * the delete response is not passed on. Only LoadNameBookData calls InitProviders, so the add and
 * delete requests depend on a load having run first.
 */
using System;
using com.rensavik.Unity.Converged;
using UnityEngine;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;

namespace ZenbeRix.Mail.Scripts
{
    public class MailNameBookDataProvider : ConvergedMonoBehaviour
    {
        private IMainHostNameProvider mainProvider;

        private XmlDataProvider xmlProvider;

        /// <summary>
        /// Re-resolves both services on every load call.
        /// </summary>
        void InitProviders()
        {
            mainProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
        }

        public void LoadNameBookData(Action<MailNameBookDataRoot> handler)
        {
            InitProviders();
            string actionUrl = mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=list";

			xmlProvider.FetchAsync(actionUrl, delegate (XDocument xDocument)
			{
				XmlSerializer xmlSerializer = new XmlSerializer(typeof(MailNameBookDataRoot));
				// The response XML is mapped onto MailNameBookDataRoot by XmlSerializer.
				MailNameBookDataRoot root = (MailNameBookDataRoot)xmlSerializer.Deserialize(xDocument.CreateReader());

				// The handler runs only on success; on failure only HandleError runs and the
				// caller gets no callback.
				handler.Invoke(root);

			}, HandleError, false);
        }

        public void AddContactRequest(string parametr, Action<XElement> handler)
        {
            // The nickname is appended escaped.
            string actionUrl = mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=add_note&friend_nick=" + Uri.EscapeDataString(parametr);

			xmlProvider.FetchAsync(actionUrl, delegate (XDocument xDocument)
			{
				handler.Invoke(xDocument.Root);

			}, HandleError, false);
		}

        public void DeleteContactRequest(string parametr, Action handler)
        {
            // The id is inserted unescaped; the caller builds it with int.ToString, so it holds
            // only digits and possibly a minus sign.
            string actionUrl = mainProvider.GetMainHostUrl() + "srv/mail/notebook?mode=del_note&friend_id=" + parametr;

			xmlProvider.FetchAsync(actionUrl, delegate (XDocument xDocument)
			{
				handler.Invoke();

			}, HandleError, false);
		}

		/// <summary>
		/// Only logs, so on failure the UI keeps whatever it showed before.
		/// </summary>
		void HandleError(string error)
		{
			Debug.LogError("XML document  failed to load, sorry. " + error);
		}
	}
}
