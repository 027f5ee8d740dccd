/*
 * Callback contract for reacting to a game state change; it receives the previous state and the
 * new one, in that order.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.GameState
{
    public interface IGameStateChangeResponder
    {
        void RespondToGameStateChange(GameStates stateWas, GameStates newGameState);
    }
}
