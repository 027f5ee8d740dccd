/*
 * Announces a game mode change through OnGameModeChange.
 */
using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IGameModeChangeNotifier {
        event Action OnGameModeChange;
    }
}
