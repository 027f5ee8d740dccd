/*
 * Contract for objects handed a list of the ids of the locations now in scope.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.Locations.Main.Abstractions
{
    public interface ILocationsScopeChangeResponder
    {
        void RespondToLocationsScopeChange(List<int> newScopedLocationsIds);
    }
}
