/*
 * Receives a turn change as two flags: whose turn it was before and whose it is now.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleTurnChangeResponder
    {
        void RespondToBattleTurnChange(
            bool wasMyTurn,
            bool isMyTurn
        );
    }
}
