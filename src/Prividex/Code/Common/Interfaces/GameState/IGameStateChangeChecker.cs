/*
 * Single-method contract that triggers a check of whether the game state has changed; it takes no
 * input and returns nothing.
 */
namespace Prividex.Code.Common.Interfaces.GameState
{
    public interface IGameStateChangeChecker
    {
        void CheckGameStateChange();
    }
}
