/*
 * Handler signature carrying the previous and current game state when the state changes.
 */
namespace Prividex.Code.Abstractions.GameStates
{
	public delegate void OnGameStateChangeDelegate(GameStates stateWas, GameStates stateNow);
}
