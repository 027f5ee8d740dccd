/*
 * Gives the model that holds all of the battle's participants.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IAllBattleParticipantsModelProvider {
        IAllBattleParticipantsModel GetAllBattleParticipantsModel();
    }
}
