/*
 * Declares a callback receiving the one game state that stayed unchanged.
 */
namespace Prividex.Code.Abstractions.GameStates
{
	public interface IGameStateNoChangeResponder
	{
		void RespondToGameStateNoChange(GameStates state);
	}
}
