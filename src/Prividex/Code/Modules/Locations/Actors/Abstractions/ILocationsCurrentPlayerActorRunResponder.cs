/*
 * Callback given the current player's actor when that actor runs.
 */
namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public interface ILocationsCurrentPlayerActorRunResponder
    {
        void RespondToLocationsCurrentPlayerActorRun(ILocationsActor actor);
    }
}
