/*
 * Declares HandleAllReady, a parameterless callback for when everything is ready.
 */
namespace Prividex.Code.Common.Interfaces {
    public interface IAllReadyHandler {
        void HandleAllReady();
    }
}
