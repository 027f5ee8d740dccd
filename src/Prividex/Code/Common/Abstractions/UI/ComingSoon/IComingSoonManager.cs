/*
 * Shows the coming soon text, optionally calling back when it is closed.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.ComingSoon
{
    public interface IComingSoonManager
    {
        void ShowComingSoonText();
        void ShowComingSoonText( Action callbackOnClose );
    }
}
