/*
 * Contract for components that receive battle StatusData updates.
 */
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Modules.Battle.Battlefield {
    internal interface IBattleStatusDataHandler {
        void HandleBattleStatusData(StatusData statusData);
    }
}
