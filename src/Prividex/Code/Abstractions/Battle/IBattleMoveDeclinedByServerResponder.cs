/*
 * Callback for when the server declines a battle move.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleMoveDeclinedByServerResponder
    {
        void RespondToBattleMoveDeclinedByServer();
    }
}
