/*
 * View of all battle participants. Run starts it with a tweener, SetModel binds the participants
 * model, and Shutdown stops it.
 */
using Prividex.Code.Modules.Tweener.Abstractions;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IAllBattleParticipantsView {
        void Run(ITweener tweener);
        void SetModel(IAllBattleParticipantsModel allBattleParticipantsModel);
        void Shutdown();
    }
}
