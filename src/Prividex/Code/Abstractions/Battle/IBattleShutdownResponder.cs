/*
 * Callback run when the battle shuts down.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleShutdownResponder
    {
        void RespondToBattleShutdown();
    }
}
