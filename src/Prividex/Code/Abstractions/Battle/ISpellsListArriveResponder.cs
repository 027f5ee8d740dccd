/*
 * Receives, for one user id, a list of spells and a list of consumables, both as AbilityData.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Abstractions.Battle
{
    public interface ISpellsListArriveResponder
    {
        void RespondToSpellsListArrive(
            int userId,
            List<AbilityData> spellsList,
            List<AbilityData> consumablesList
        );
    }
}
