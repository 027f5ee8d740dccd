/*
 * Declares a single-method contract for triggering a restart, with the behavior supplied by
 * implementers.
 */
namespace Prividex.Code.Modules.Restart.RestartAbstractions
{
    public interface IRestart
    {
        void Restart();
    }
}
