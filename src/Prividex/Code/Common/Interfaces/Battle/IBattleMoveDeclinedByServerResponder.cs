/*
 * Reacts when the server declines a battle move.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleMoveDeclinedByServerResponder {
        void RespondToBattleMoveDeclinedByServer();
    }
}
