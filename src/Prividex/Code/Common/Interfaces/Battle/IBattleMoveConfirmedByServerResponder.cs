/*
 * Reacts when the server confirms a battle move.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleMoveConfirmedByServerResponder {
        void RespondToBattleMoveConfirmedByServer();
    }
}
