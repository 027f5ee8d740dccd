/*
 * Declares one parameterless method that implementers use to check whether the game state changed.
 */
namespace Prividex.Code.Abstractions.GameStates
{
	public interface IGameStateChangeChecker
	{
		void CheckGameStateChange();
	}
}
