/*
 * Callback contract for a check that found the game state unchanged; only the current state is
 * passed.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.GameState
{
    public interface IGameStateNoChangeResponder
    {
        void RespondToGameStateNoChange(GameStates state);
    }
}
