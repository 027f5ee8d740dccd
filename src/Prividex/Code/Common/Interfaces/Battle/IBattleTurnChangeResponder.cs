/*
 * Reacts to a turn change and is told whether the turn was, and now is, the local player's.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleTurnChangeResponder {
        void RespondToBattleTurnChange(bool wasMyTurn, bool isMyTurn);
    }
}
