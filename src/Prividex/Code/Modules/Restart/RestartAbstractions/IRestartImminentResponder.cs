/*
 * Declares a single-method contract for components that respond to a pending restart notification.
 */
namespace Prividex.Code.Modules.Restart.RestartAbstractions
{
    public interface IRestartImminentResponder
    {
        void HandleRestartImminent();
    }
}
