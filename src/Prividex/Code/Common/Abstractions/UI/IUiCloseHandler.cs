namespace Prividex.Code.Common.Abstractions.UI
{
    /// <summary>
    /// Handles closing of a UI (the UI manager finds it as the Interfaces copy, which this one extends).
    /// </summary>
    public interface IUiCloseHandler : Prividex.Code.Common.Interfaces.UI.IUiCloseHandler
    {
        void HandleUiClose();
    }
}
