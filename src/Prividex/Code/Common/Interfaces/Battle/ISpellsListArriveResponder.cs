/*
 * Reacts to a user's spells and consumables arriving as two separate lists of ability data.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Data.Battle;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface ISpellsListArriveResponder {
        void RespondToSpellsListArrive(int userId, List<AbilityData> spellsList, List<AbilityData> consumablesList);
    }
}
