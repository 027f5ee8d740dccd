/*
 * Supplies the IBattleGameStateData through a single getter that takes no arguments.
 */
namespace Prividex.Code.Common.Interfaces.GameStateDatas
{
    public interface IBattleGameStateDataProvider
    {
        IBattleGameStateData GetStateData();
    }
}
