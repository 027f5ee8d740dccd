/*
 * Reacts when a battle shuts down.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleShutdownResponder {
        void RespondToBattleShutdown();
    }
}
