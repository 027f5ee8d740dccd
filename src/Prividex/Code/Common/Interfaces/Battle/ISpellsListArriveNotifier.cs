/*
 * Raised with the spells-list command when that command arrives.
 */
using System;
using Prividex.Code.Common.Data.Battle.ServerToClientCommands;

namespace Prividex.Code.Common.Interfaces.Battle {
    public interface ISpellsListArriveNotifier {
        event Action<CommandSpellsList> OnSpellsListArrive;
    }
}
