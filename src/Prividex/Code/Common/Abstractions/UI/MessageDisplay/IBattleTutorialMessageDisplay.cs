/*
 * Shows a battle tutorial message with a button label and a callback for when it closes.
 */
using System;

namespace Prividex.Code.Common.Abstractions.UI.MessageDisplay
{
    public interface IBattleTutorialMessageDisplay
    {
        void ShowBattleTutorialMessage(string message, string buttonLabel, Action callbackOnClose);
    }
}
