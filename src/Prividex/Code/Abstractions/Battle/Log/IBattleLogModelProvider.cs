/*
 * Supplies the battle log model to its consumers.
 */
namespace Prividex.Code.Abstractions.Battle.Log
{
    public interface IBattleLogModelProvider
    {
        IBattleLogModel GetBattleLogModel();
    }
}
