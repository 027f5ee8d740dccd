/*
 * Opens the error display UI through the UI manager and fills in its message, an optional button
 * label and an optional close callback. The shorter ShowError overloads pass null for the parts
 * they leave out and hand off to the full one. ShowTechnicalError builds a two-language message
 * from an error code.
 */
using System;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Interfaces.UI.ErrorDisplay;
using Prividex.Code.Modules.UI.Management.Abstractions;

namespace Prividex.Code.Modules.UI.ErrorDisplay
{
    internal class ErrorDisplayController : ConvergedMonoBehaviour, IErrorDisplay
    {
        private IUiManager uiManager;

        /// <summary>
        /// ShowError uses uiManager, which is only assigned here, so any ShowError call made before
        /// Start has run would fail.
        /// </summary>
        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
        }

        public void ShowError(string errorMessage)
        {
            ShowError(errorMessage, null);
        }

        public void ShowError(string errorMessage, Action callbackOnClose)
        {
            ShowError(errorMessage, null, callbackOnClose);
        }

        public void ShowError(string errorMessage, string buttonLabel, Action callbackOnClose)
        {
            var ui = uiManager.OpenArbitraryUi(Uis.ErrorDisplay);

            if (callbackOnClose != null)
            {
                var closeHandler = ui.GetComponent<ErrorDisplayCloseHandler>();
                closeHandler.SetCloseCallback(callbackOnClose);
            }

            var errorBindings = ui.GetComponent<ErrorDisplayBindings>();
            // A null, empty or whitespace-only message is shown as the fixed text "null error".
            errorBindings.MessageTextField.text = string.IsNullOrWhiteSpace(errorMessage) ? "null error" : errorMessage;
            // With no label given, the button keeps its current text.
            if (buttonLabel != null)
            {
                errorBindings.ButtonLabel.text = buttonLabel;
            }
        }

        public void ShowTechnicalError(ErrorCodes errorCode)
        {
            // The same code fills both {0} and {1}, once for each language, and <br> puts the two
            // parts on separate lines.
            ShowError(string.Format("Technical error occured, sorry. Error code: {0}. " +
                      "Please send it to the support team." +
                      "<br>" +
                      "Произошла техническая ошибка. " +
                      "Код ошибки:{1}. " +
                      "Пожалуйста, отправьте этот код службе поддержки.",
                errorCode, errorCode));
        }
    }
}
