/*
 * Handles an incoming piece of battle status data.
 */
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleStatusDataHandler {
        void HandleBattleStatusData(StatusData statusData);
    }
}
