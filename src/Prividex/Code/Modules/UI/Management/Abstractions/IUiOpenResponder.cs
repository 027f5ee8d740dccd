/*
 * Callback for code that reacts when a window of a given Uis kind opens.
 */
namespace Prividex.Code.Modules.UI.Management.Abstractions
{
    public interface IUiOpenResponder
    {
        void RespondToUiOpen(Uis ui);
    }
}
