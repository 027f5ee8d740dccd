/*
 * Yes/no dialog contract. Two overloads take body text, button labels and a yes handler, one of
 * them adding a title, and noHandler defaults to null.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.YesNoWindow
{
    public interface IYesNoWindow
    {
        void Show(string bodyMessage, string yesButtonLabel, string noButtonLabel, Action yesHandler,
                  Action noHandler = null);

        void Show(string titleMessage, string bodyMessage, string yesButtonLabel, string noButtonLabel,
                  Action yesHandler, Action noHandler = null);

        /// <summary>
        /// This overload has no yes handler and takes a URL and an open target instead; its
        /// noHandler must be passed.
        /// </summary>
        void Show(string bodyMessage, string yesButtonLabel, string noButtonLabel, string yesUrl,
                  string urlOpenTarget, Action noHandler);
    }
}
