/*
 * Supplies a battle log model on request.
 */
namespace Prividex.Code.Common.Interfaces.Battle.Log {
    public interface IBattleLogModelProvider {
        IBattleLogModel GetBattleLogModel();
    }
}
