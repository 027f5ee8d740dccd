/*
 * Handles one StatusData record received for the battle.
 */
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleStatusDataHandler
    {
        void HandleBattleStatusData(StatusData statusData);
    }
}
