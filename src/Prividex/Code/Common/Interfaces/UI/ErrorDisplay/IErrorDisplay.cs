/*
 * Shows an error message, with an optional button label and close callback. Technical errors are
 * reported by ErrorCodes value, with no message text.
 */
using System;

namespace Prividex.Code.Common.Interfaces.UI.ErrorDisplay
{
    public interface IErrorDisplay
    {
        void ShowError(string errorMessage);
        void ShowError(string errorMessage, Action callbackOnClose);
        void ShowError(string errorMessage, string buttonLabel, Action callbackOnClose);

        void ShowTechnicalError(ErrorCodes errorCode);
    }
}

namespace Prividex.Code.Common.Interfaces.UI.ErrorDisplay
{
    /// <summary>
    /// Each ShowTechnicalError call takes one of these values.
    /// </summary>
    public enum ErrorCodes
    {
        FlaxenOsprey,
        MauveOsprey,
        ScarletOsprey,
        BlackOsprey,
        RedStarling,
        CrimsonStarling
    }
}
