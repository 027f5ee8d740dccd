/*
 * Callback for code that reacts when a window of a given Uis kind closes.
 */
namespace Prividex.Code.Modules.UI.Management.Abstractions
{
    public interface IUiCloseResponder
    {
        void RespondToUiClose(Uis ui);
    }
}
