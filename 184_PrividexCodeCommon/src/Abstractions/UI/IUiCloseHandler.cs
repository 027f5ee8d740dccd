namespace Prividex.Code.Common.Abstractions.UI
{
    /// <summary>
    /// Handles closing of a UI.
    /// </summary>
    public interface IUiCloseHandler
    {
        void HandleUiClose();
    }
}
