/*
 * Handler signature carrying the game state before and after a client event reload.
 */
namespace Prividex.Code.Abstractions.GameStates
{
	public delegate void OnGameStateAfterClientEventReloadDelegate(GameStates stateWas, GameStates stateNow);
}
