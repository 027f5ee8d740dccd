/*
 * Hands out the current battle settings through a single getter call.
 */
namespace Prividex.Code.Common.Abstractions.GameStateDatas
{
    public interface IBattleGameStateDataProvider
    {
        IBattleGameStateData GetStateData();
    }

}
