namespace Prividex.Code.Common.Abstractions.UI
{
    /// <summary>
    /// Reacts to a UI close call (the UI manager finds it as the Interfaces copy, which this one extends).
    /// </summary>
    public interface ICloseCallUiResponder : Prividex.Code.Common.Interfaces.UI.ICloseCallUiResponder
    {
        void RespondToCloseCall();
    }
}
