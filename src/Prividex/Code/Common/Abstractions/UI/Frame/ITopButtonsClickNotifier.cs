/*
 * Exposes one parameterless event for a click on the player info button among the top buttons.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.Frame
{
    public interface ITopButtonsClickNotifier
    {
        event Action OnPlayerInfoButtonClick;
    }
}
