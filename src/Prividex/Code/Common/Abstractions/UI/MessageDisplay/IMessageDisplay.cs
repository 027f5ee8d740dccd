/*
 * Message display contract with plain messages, connection errors and unknown errors. Each comes
 * in forms with defaults, verbose error text, or a button label with a close callback. The
 * callback forms let callers continue once the window closes.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.MessageDisplay
{
    public interface IMessageDisplay
    {
        void ShowMessage(string message);
        void ShowMessage(string message, Action callbackOnClose);
        void ShowMessage(string message, string buttonLabel, Action callbackOnClose);
        void ShowConnectionErrorMessage();
        void ShowConnectionErrorMessage(string buttonLabel, Action callbackOnClose);
        void ShowConnectionErrorMessageVerbose(string errorText);
        void ShowUnknownErrorMessage();
        void ShowUnknownErrorMessageVerbose(string errorText);
        void ShowUnknownErrorMessage(string buttonLabel, Action callbackOnClose);
    }
}
