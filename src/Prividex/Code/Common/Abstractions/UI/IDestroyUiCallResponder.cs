/*
 * Implementers react when a UI destroy call is made.
 */
namespace Prividex.Code.Common.Abstractions.UI
{
    public interface IDestroyUiCallResponder
    {
        void RespondToDestroyCall();
    }
}
