/*
 * Defines a one-method contract whose implementers supply a parameterless, void HandleAllReady
 * callback.
 */
namespace Prividex.Code.Abstractions.MustReadyOnApplicationStart
{
    public interface IAllReadyHandler
    {
        void HandleAllReady();
    }
}
