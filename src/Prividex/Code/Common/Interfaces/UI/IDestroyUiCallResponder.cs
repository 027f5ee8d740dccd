/*
 * Callback contract for reacting to a call to destroy the UI.
 */
namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IDestroyUiCallResponder
    {
        void RespondToDestroyCall();
    }
}
