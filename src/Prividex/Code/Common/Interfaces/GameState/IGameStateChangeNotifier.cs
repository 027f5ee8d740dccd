/*
 * Publishes game state transitions in two ways. Two events pass the previous and current
 * GameStates: one for ordinary changes and one for changes after a client event reload. Per-state
 * listeners can also be registered for a state arriving, leaving or staying unchanged. Each Add
 * method has a matching Remove method that takes the same state and handler, so a handler is
 * removed with the same pair it was added with.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.GameState
{
    public interface IGameStateChangeNotifier
    {
        event OnGameStateChangeDelegate OnGameStateChange;
        
        event OnGameStateAfterClientEventReloadDelegate OnGameStateAfterClientEventReload;

        void AddStateComeListener(GameStates stateToListen, Action stateComeHandler);

        void AddStateGoneListener(GameStates stateToListen, Action stateGoneHandler);

        void AddStateNoChangeListener(GameStates stateToListen, Action stateNoChangeHandler);
        
        void RemoveStateComeListener(GameStates stateToStopListeningTo, Action stateComeHandler);
        
        void RemoveStateGoneListener(GameStates stateToStopListeningTo, Action stateGoneHandler);
        
        void RemoveStateNoChangeListener(GameStates stateToStopListeningTo, Action stateNoChangeHandler);
    }
    
    /// <summary>
    /// Both delegates take the old state first and then the new one, which is the same order the
    /// responder interfaces use.
    /// </summary>
    public delegate void OnGameStateChangeDelegate(GameStates stateWas, GameStates stateNow);

    public delegate void OnGameStateAfterClientEventReloadDelegate(GameStates stateWas, GameStates stateNow);
}
