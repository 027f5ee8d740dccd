/*
 * Offers two events that carry the previous and current game state. It also pairs add and remove
 * methods that register parameterless handlers for one chosen state, for its come, gone and
 * no-change cases.
 */
using System;

namespace Prividex.Code.Abstractions.GameStates
{
	public interface IGameStateChangeNotifier
	{
		event OnGameStateChangeDelegate OnGameStateChange;
		event OnGameStateAfterClientEventReloadDelegate OnGameStateAfterClientEventReload;
		void AddStateComeListener(GameStates stateToListen, Action stateComeHandler);
		void AddStateGoneListener(GameStates stateToListen, Action stateGoneHandler);
		void AddStateNoChangeListener(GameStates stateToListen, Action stateNoChangeHandler);
		/// <summary>
		/// Each remove method takes the same state and handler arguments as its matching add
		/// method.
		/// </summary>
		void RemoveStateComeListener(GameStates stateToStopListeningTo, Action stateComeHandler);
		void RemoveStateGoneListener(GameStates stateToStopListeningTo, Action stateGoneHandler);
		void RemoveStateNoChangeListener(GameStates stateToStopListeningTo, Action stateNoChangeHandler);
	}
}
