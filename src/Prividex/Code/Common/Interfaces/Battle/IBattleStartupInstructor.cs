using System;

namespace Prividex.Code.Common.Interfaces.Battle {
    /// <summary>
    /// Raised when the game state enters the battle, once its data can be read.
    /// </summary>
    public interface IBattleStartupInstructor {
        event Action OnBattleStartupInstruction;
    }
}
