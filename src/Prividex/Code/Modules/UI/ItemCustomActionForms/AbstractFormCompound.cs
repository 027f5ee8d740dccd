/*
 * Base for item action forms that send a form's result to the server as an XML request and react
 * to the reply. A subclass fills the protected service fields, sets Instance to the open form,
 * then calls Commit. Commit starts the global preloader and begins an async fetch, and the success
 * or error callback ends the preloader and clears the in-progress flag. On success the reply's
 * message or error is shown, the current form is closed and every inventory reload responder is
 * asked to reload.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal abstract class AbstractFormCompound: ConvergedMonoBehaviour
    {
        protected IXmlLoader XmlLoader;
        protected IMainHostNameProvider Paths;
        protected IInventoryDataTransceiver InventoryDataTransceiver;
        protected IMessageDisplay MessageDisplay;
        protected IRawLocalizationDataProvider Localizations;
        protected IUiManager UiManager;
        protected GameObject Instance;
        /// <summary>
        /// True from Commit until either callback runs; a second Commit in that window only sends a
        /// silent bug report, and its fetch still starts.
        /// </summary>
        private bool isCommitUnderway;
        protected void Commit(string path, Dictionary<string, string> formData = null)
        {
            if (isCommitUnderway)
            {
                Convergence.Ask<IBugReporter>().SendSilentBugReport("Commit is already underway", "Commit is already underway. Not fatal, but shouldn't have happened.", true);
            }
            isCommitUnderway = true;
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            // A non-null formData selects the FetchAsync overload that takes the field dictionary;
            // otherwise the plain overload is called with false as its last argument.
            if (formData != null)
            {
                XmlLoader.FetchAsync(path, formData, HandleSuccess, HandleError);
                return;
            }
            XmlLoader.FetchAsync(path, HandleSuccess, HandleError, false);
        }
        /// <summary>
        /// Closes the given form only while it is still the current form and open, so a failed
        /// load of a form that was replaced meanwhile leaves the newer one alone.
        /// </summary>
        protected void CloseFormIfCurrent(GameObject form)
        {
            if (Instance == form && UiManager.IsUiInstanceOpen(form))
            {
                UiManager.CloseUiInstance(form);
            }
        }
        /// <summary>
        /// Clears the flag and ends the preloader so it stays paired with the LoadBegin in Commit;
        /// the error is only logged, and the form stays open.
        /// </summary>
        private void HandleError(string error)
        {
            isCommitUnderway = false;
            Convergence.Ask<IGlobalPreloader>().LoadEnd();
            Debug.LogError(GetType() + "got error while sending action. Error: " + error);
        }
        private void HandleSuccess(XDocument xDocument)
        {
            isCommitUnderway = false;
            Convergence.Ask<IGlobalPreloader>().LoadEnd();

            // The reply counts as success when the root has no error attribute, a blank one or
            // "0"; for example error="3" shows "3" as the message without conversion, while
            // error="0" with a text attribute shows that text after
            // HtmlToTextMeshProTagsConverter.
            var errorText = xDocument?.Root?.Attribute("error")?.Value;
            if (string.IsNullOrWhiteSpace(errorText) || errorText == "0")
            {
                var messageTextAttribute = xDocument?.Root?.Attribute("text")?.Value;
                var messageTextElement = xDocument?.Root?.Element("text")?.Value;
                // Attribute and element text are checked separately, so a reply carrying both
                // shows two messages.
                if (!string.IsNullOrWhiteSpace(messageTextAttribute))
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(HtmlToTextMeshProTagsConverter.Convert(messageTextAttribute));
                }
                if (!string.IsNullOrWhiteSpace(messageTextElement))
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(HtmlToTextMeshProTagsConverter.Convert(messageTextElement));
                }
            }
            else
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(errorText);
            }
            // Closes whatever form Instance holds when the reply arrives, then reloads inventory
            // views whether the reply reported an error or not.
            if (UiManager.IsUiInstanceOpen(Instance))
            {
                UiManager.CloseUiInstance(Instance);
            }
            Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
        }
    }
}
