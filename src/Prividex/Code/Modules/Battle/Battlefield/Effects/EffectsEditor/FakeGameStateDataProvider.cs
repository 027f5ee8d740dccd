/*
 * Returns a new FakeGameStateData on each GetStateData call, so no two callers share an instance.
 */
using Prividex.Code.Common.Interfaces.GameStateDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor
{
    internal class FakeGameStateDataProvider: com.rensavik.Unity.Converged.ConvergedMonoBehaviour,
        IBattleGameStateDataProvider
    {
        public IBattleGameStateData GetStateData()
        {
            return new FakeGameStateData();
        }
    }
}
