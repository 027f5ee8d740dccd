/*
 * Receives a new battlefield game object together with its field model and the participants model.
 */
using UnityEngine;

namespace Prividex.Code.Abstractions.Battle
{
    public interface INewBattlefieldResponder
    {
        void RespondToNewBattlefield(
            GameObject newBattlefield,
            IBattlefieldModel newBattlefieldModel,
            IAllBattleParticipantsModel allBattleParticipantsModel
        );
    }
}
