/*
 * Defines the message popup calls for plain messages, connection errors and unknown errors. Some
 * overloads take a custom button label and a close callback, and the verbose variants take error
 * text.
 */
using System;

namespace Prividex.Code.Common.Interfaces.UI.MessageDisplay
{
    public interface IMessageDisplay
    {
        void ShowMessage(string message);
        void ShowMessage( string message, System.Action callbackOnClose );
        void ShowMessage(string message, string buttonLabel, System.Action callbackOnClose);

        void ShowConnectionErrorMessage();
        void ShowConnectionErrorMessage(string buttonLabel, System.Action callbackOnClose);

        void ShowConnectionErrorMessageVerbose( string errorText );

        void ShowUnknownErrorMessage();
        void ShowUnknownErrorMessageVerbose( string errorText );
        void ShowUnknownErrorMessage( string buttonLabel, System.Action callbackOnClose );
    }
}
