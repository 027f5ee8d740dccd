/*
 * Opens message dialogs by instantiating one of three inspector-assigned dialog prefabs through
 * the UI manager and filling in their text, button label and close callback. Every public method
 * routes through InnerShowMessage and picks the regular, error or battle-tutorial prefab; the
 * error variants build their text from localized strings. The component registers itself with
 * MainConvergence in Awake but resolves the UI manager and localization provider only in Start, so
 * showing a message before Start has run meets null services.
 */
using System;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationProvider.LocalizationProviderAbstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.MessageDisplay
{
    /// <summary>
    /// Controller for opening message dialogs
    /// </summary>
    internal class MessageDisplayController : MonoBehaviour, IMessageDisplay, IBattleTutorialMessageDisplay, Prividex.Code.Common.Interfaces.UI.MessageDisplay.IMessageDisplay
    {
        /// <summary>
        /// Regular messages use this prefab, connection and unknown errors use errorUiPrefab, and
        /// battle tutorial messages use battleTutorialUiPrefab.
        /// </summary>
        [SerializeField]
        private MessageDisplayBindings regularUiPrefab = null;
        [SerializeField]
        private MessageDisplayBindings errorUiPrefab = null;
        [SerializeField]
        private MessageDisplayBindings battleTutorialUiPrefab = null;

        private IUiManager uiManager = null;
        private IInternalLocalizationProvider internalLocalizations = null;

        private void Awake()
        {
            MainConvergence.Register(this);
        }

        private void OnDestroy()
        {
            MainConvergence.Unregister(this);
        }

        private void Start()
        {
            uiManager = MainConvergence.Ask<IUiManager>();
            internalLocalizations = MainConvergence.Ask<IInternalLocalizationProvider>();
        }

        public void ShowMessage(string message)
        {
            InnerShowMessage(message, null, null, regularUiPrefab);
        }

        public void ShowMessage(string message, Action callbackOnClose)
        {
            InnerShowMessage(message, null, callbackOnClose, regularUiPrefab);
        }

        public void ShowMessage(string message, string buttonLabel, Action callbackOnClose)
        {
            InnerShowMessage(message, buttonLabel, callbackOnClose, regularUiPrefab);
        }

        public void ShowBattleTutorialMessage(string message, string buttonLabel, Action callbackOnClose)
        {
            InnerShowMessage(message, buttonLabel, callbackOnClose, battleTutorialUiPrefab);
        }

        /// <summary>
        /// The prefab argument decides how the dialog looks; a null buttonLabel or callbackOnClose
        /// leaves that part of the opened dialog untouched.
        /// </summary>
        private void InnerShowMessage(string message, string buttonLabel, Action callbackOnClose, MessageDisplayBindings prefab)
        {
            // Conversion runs first, so the blank check below tests the converted text.
            message = HtmlToTextMeshProTagsConverter.Convert(message);
            
            MessageDisplayBindings messageDisplay = uiManager.OpenUiByPrefab<MessageDisplayBindings>(prefab);
            // Skipping null keeps whatever callback the handler already held rather than clearing
            // it.
            if (callbackOnClose != null)
            {
                messageDisplay.CloseHandler.SetCloseCallback(callbackOnClose);
            }
            // A null, empty or whitespace-only message is shown as the literal text "null
            // message", so the text field is never left blank.
            messageDisplay.MessageTextField.text = string.IsNullOrWhiteSpace(message) ? "null message" : message;
            if (buttonLabel != null)
            {
                messageDisplay.ButtonLabel.text = buttonLabel;
            }
        }

        public void ShowConnectionErrorMessage()
        {
            InnerShowMessage(internalLocalizations.GetLocalizedString(InternalLocalizationKeys.SharedTextConnectionError), null, null, errorUiPrefab);
        }

        public void ShowConnectionErrorMessage(string buttonLabel, Action callbackOnClose)
        {
            InnerShowMessage(internalLocalizations.GetLocalizedString(InternalLocalizationKeys.SharedTextConnectionError), buttonLabel, callbackOnClose, errorUiPrefab);
        }

        public void ShowConnectionErrorMessageVerbose(string errorText)
        {
            // The localized template's %ERROR% placeholder is replaced by errorText, so a template
            // "Connection failed: %ERROR%" with errorText "timeout" reads "Connection failed:
            // timeout"; a null errorText removes the placeholder.
            InnerShowMessage(internalLocalizations.GetLocalizedString(InternalLocalizationKeys.SharedTextConnectionErrorVerbose).Replace("%ERROR%", errorText), null, null, errorUiPrefab);
        }

        public void ShowUnknownErrorMessage()
        {
            InnerShowMessage(internalLocalizations.GetLocalizedString(InternalLocalizationKeys.SharedTextUnknownError), null, null, errorUiPrefab);
        }

        public void ShowUnknownErrorMessageVerbose(string errorText)
        {
            // Uses the same %ERROR% substitution as the verbose connection error, applied to the
            // unknown-error template.
            InnerShowMessage(internalLocalizations.GetLocalizedString(InternalLocalizationKeys.SharedTextUnknownErrorVerbose).Replace("%ERROR%", errorText), null, null, errorUiPrefab);
        }

        public void ShowUnknownErrorMessage(string buttonLabel, Action callbackOnClose)
        {
            InnerShowMessage(internalLocalizations.GetLocalizedString(InternalLocalizationKeys.SharedTextUnknownError), buttonLabel, callbackOnClose, errorUiPrefab);
        }
    }
}
