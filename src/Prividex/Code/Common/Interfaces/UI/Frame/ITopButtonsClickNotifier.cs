/*
 * Exposes an argument-free event for a click on the player info button among the top buttons.
 */
using System;

namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface ITopButtonsClickNotifier
    {
        event Action OnPlayerInfoButtonClick;
    }
}
