/*
 * Declares a callback receiving the game state before a change and the new state.
 */
namespace Prividex.Code.Abstractions.GameStates
{
	public interface IGameStateChangeResponder
	{
		void RespondToGameStateChange(GameStates stateWas, GameStates newGameState);
	}
}
