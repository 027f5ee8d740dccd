/*
 * Declares a callback receiving the game state before and after a client event reload.
 */
namespace Prividex.Code.Abstractions.GameStates
{
	public interface IGameStateAfterClientEventReloadResponder
	{
		void RespondToGameStateAfterClientEventReload(GameStates stateWas, GameStates stateNow);
	}
}
