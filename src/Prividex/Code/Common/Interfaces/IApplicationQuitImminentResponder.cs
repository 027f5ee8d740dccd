/*
 * Reacts just before the application quits.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IApplicationQuitImminentResponder {
        void RespondToImminentApplicationQuit();
    }
}
