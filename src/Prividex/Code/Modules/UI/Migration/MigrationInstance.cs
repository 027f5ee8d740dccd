/*
 * Shows a migration form that, when confirmed, posts the typed login and password to the server
 * and reacts to its XML reply. Start resolves the services through Convergence, fills the message
 * field from the game model and wires the confirm button. A click checks an email-type login
 * before sending. A reply with an error attribute shows that error and keeps the form open. Any
 * other reply with a root closes the form, after showing its message if there is one. A missing
 * reply or a failed request shows a localized connection error.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Xml;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.GameModel;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Modules.UI.Management.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Migration
{
    internal class MigrationInstance : ConvergedMonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI messageField;
        [SerializeField]
        private Button confirmButton;
        [SerializeField]
        private TMP_InputField loginInput;
        [SerializeField]
        private TMP_InputField passwordInput;

        private IGameModel model;
        private bool isDestroyed;

        private IMessageDisplay messageDisplay;
        private IRawLocalizationDataProvider localizationProvider;
        private IUiManager uiManager;
        private IMainHostNameProvider hostnameProvider;
        private XmlDataProvider xmlLoader;

        private void Start()
        {
            model = Convergence.Ask<IGameModelProvider>().GetGameModel();

            confirmButton.onClick.AddListener(HandleConfirmButtonClick);

            messageDisplay = Convergence.Ask<IMessageDisplay>();
            localizationProvider = Convergence.Ask<IRawLocalizationDataProvider>();
            uiManager = Convergence.Ask<IUiManager>();
            hostnameProvider = Convergence.Ask<IMainHostNameProvider>();
            xmlLoader = Convergence.Ask<XmlDataProvider>();

            messageField.text = model.MigrationText;
        }

        private void HandleConfirmButtonClick()
        {
            // Only email-type logins are checked; any other content type is sent as typed, even
            // when empty.
            if (loginInput.contentType == TMP_InputField.ContentType.EmailAddress)
            {
                // The check only looks for both characters anywhere: "a@b" fails for lack of a
                // dot, while "a.b@c" passes.
                if (loginInput.text.Contains("@") && loginInput.text.Contains("."))
                {
                    SendConfirmation();
                }
                else
                {
                    messageDisplay.ShowMessage(localizationProvider.GetLocalizedString("common.IncorrectEmail"));
                }
            }
            else
            {
                SendConfirmation();
            }
        }

        private void SendConfirmation()
        {
            // No separator is inserted, so the host URL and the migration link are joined exactly
            // as they come.
            var url = hostnameProvider.GetMainHostUrl() + model.MigrationLink;
            var values = new Dictionary<string, string>
            {
                ["email"] = loginInput.text,
                ["pass"] = passwordInput.text
            };

            xmlLoader.FetchAsync(url, values, xDocument =>
            {
                // The fetch can finish after this object is destroyed; returning early keeps the
                // callback away from destroyed components and the UI manager.
                if (isDestroyed) { return; }

                var root = xDocument?.Root;
                if (root != null)
                {
                    // An error attribute takes precedence over message and mainPage, and the form
                    // is not closed, so the user can edit and resend.
                    var error = root.Attribute("error")?.Value;
                    if (error != null)
                    {
                        messageDisplay.ShowMessage(error);
                    }
                    else
                    {
                        var message = root.Attribute("message")?.Value;
                        var mainPage = root.Attribute("mainPage")?.Value;

                        if (!string.IsNullOrEmpty(message))
                        {
                            if (!string.IsNullOrEmpty(mainPage))
                            {
                                // Opening mainPage is handed to the message display as a callback
                                // rather than done here.
                                messageDisplay.ShowMessage(message, () => Application.OpenURL(mainPage));
                            }
                            else
                            {
                                messageDisplay.ShowMessage(message);
                            }
                        }

                        // This runs even when message is empty, so a bare success reply closes the
                        // form silently.
                        uiManager.CloseUiInstance(gameObject);
                    }
                }
                else
                {
                    // A null document or one without a root element is reported the same way as a
                    // network failure.
                    ShowConnectionError();
                }
            }, error =>
            {
                if (isDestroyed) { return; }

                ShowConnectionError();
            });
        }

        private void ShowConnectionError()
        {
            messageDisplay.ShowMessage(localizationProvider.GetLocalizedString("common.ConnectionError"));
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // The fetch callbacks check this flag.
            isDestroyed = true;
        }
    }
}
