/*
 * View contract for the participant roster: it is given a model, started with a tweener through
 * Run, and stopped through Shutdown.
 */
using Prividex.Code.Modules.Tweener.Abstractions;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IAllBattleParticipantsView
    {
        void Run(ITweener tweener);

        void SetModel(IAllBattleParticipantsModel allBattleParticipantsModel);

        void Shutdown();
    }
}
