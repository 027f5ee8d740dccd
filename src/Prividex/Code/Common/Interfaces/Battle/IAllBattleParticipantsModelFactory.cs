/*
 * Hands out participants models and takes them back through ReturnToFactory.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IAllBattleParticipantsModelFactory {
        IAllBattleParticipantsModel CreateModel();
        
        void ReturnToFactory(IAllBattleParticipantsModel participantsModel);
    }
}
