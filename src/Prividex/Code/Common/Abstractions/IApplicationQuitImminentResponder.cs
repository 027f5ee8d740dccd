/*
 * Implementers are called to react when application quit is imminent.
 */
namespace Prividex.Code.Common.Abstractions
{
    public interface IApplicationQuitImminentResponder
    {
        void RespondToImminentApplicationQuit();
    }
}
