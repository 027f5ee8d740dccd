namespace Prividex.Code.Common.Abstractions.UI
{
    /// <summary>
    /// Reacts to a UI close call.
    /// </summary>
    public interface ICloseCallUiResponder
    {
        void RespondToCloseCall();
    }
}
