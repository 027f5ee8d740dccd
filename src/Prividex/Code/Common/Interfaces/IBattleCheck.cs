/*
 * Reports the result of a battle state check as a boolean event.
 */
using System;

namespace Prividex.Code.Common.Interfaces {
    public interface IBattleCheck {
        event Action<Boolean> OnBattleStateCheck;
    }
}
