/*
 * Factory contract that creates participant roster models and accepts them back through
 * ReturnToFactory.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IAllBattleParticipantsModelFactory
    {
        IAllBattleParticipantsModel CreateModel();

        void ReturnToFactory(IAllBattleParticipantsModel participantsModel);
    }
}
