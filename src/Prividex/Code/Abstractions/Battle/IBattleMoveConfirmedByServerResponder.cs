/*
 * Callback for when the server confirms a battle move.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleMoveConfirmedByServerResponder
    {
        void RespondToBattleMoveConfirmedByServer();
    }
}
