/*
 * Reacts to a new battlefield, given its game object, its model and the participants model.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface INewBattlefieldResponder {
        void RespondToNewBattlefield(GameObject newBattlefield, IBattlefieldModel newBattlefieldModel, IAllBattleParticipantsModel allBattleParticipantsModel);
    }
}
