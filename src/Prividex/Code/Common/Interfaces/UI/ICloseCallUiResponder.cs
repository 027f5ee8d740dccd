/*
 * Callback contract for reacting to a call to close the UI.
 */
namespace Prividex.Code.Common.Interfaces.UI
{
    public interface ICloseCallUiResponder
    {
        void RespondToCloseCall();
    }
}
