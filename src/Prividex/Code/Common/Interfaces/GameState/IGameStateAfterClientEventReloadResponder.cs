/*
 * Callback contract for objects told about the game state after a client event reload; it receives
 * the previous and the current GameStates value.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.GameState
{
    public interface IGameStateAfterClientEventReloadResponder
    {
        void RespondToGameStateAfterClientEventReload(GameStates stateWas, GameStates stateNow);
    }
}
