/*
 * Shows the `text` field through the error display that `Convergence` supplies; one overload also
 * passes a callback for when the display closes.
 */
using System;

using Prividex.Code.Common.Interfaces.UI.ErrorDisplay;

namespace Prividex.Code.Modules.UI.ComingSoon
{
    public partial class ComingSoonManager : com.rensavik.Unity.Converged.ConvergedMonoBehaviour
    {
        public void ShowComingSoonText()
        {
            Convergence.Ask<IErrorDisplay>().ShowError(text);
        }

        /// <summary>
        /// Passes `callbackOnClose` through unchanged, so the caller can run code once the message
        /// is dismissed.
        /// </summary>
        public void ShowComingSoonText(Action callbackOnClose)
        {
            Convergence.Ask<IErrorDisplay>().ShowError(text, callbackOnClose);
        }
    }
}
