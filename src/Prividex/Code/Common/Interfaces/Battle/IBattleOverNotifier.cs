/*
 * Raised when the battle is over, with the reason it ended.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleOverNotifier {
        event Action<BattleOverReasons> OnBattleOver;
    }
}
