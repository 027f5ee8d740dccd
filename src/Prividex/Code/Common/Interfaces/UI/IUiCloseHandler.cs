/*
 * Single-method contract for handling a UI close.
 */
namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IUiCloseHandler
    {
        void HandleUiClose();
    }
}
