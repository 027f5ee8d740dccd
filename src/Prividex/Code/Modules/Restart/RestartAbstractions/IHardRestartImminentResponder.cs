/*
 * One parameterless void callback that implementers supply to handle an imminent hard restart.
 */
namespace Prividex.Code.Modules.Restart.RestartAbstractions
{
    public interface IHardRestartImminentResponder
    {
        void HandleHardRestartImminent();
    }
}
