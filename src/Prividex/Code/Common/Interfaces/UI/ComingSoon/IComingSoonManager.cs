/*
 * Shows a coming soon text, optionally with a callback to run when it closes.
 */
using System;

namespace Prividex.Code.Common.Interfaces.UI.ComingSoon
{
    public interface IComingSoonManager
    {
        void ShowComingSoonText();

        void ShowComingSoonText(Action callbackOnClose);
    }
}
