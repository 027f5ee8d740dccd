using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Raised when the game state leaves the battle.
    /// </summary>
    public interface IBattleShutdownInstructor {
        event Action OnBattleShutdownInstruction;
    }
}
