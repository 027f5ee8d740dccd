/*
 * Callback given an actor and its id when that actor runs.
 */
namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public interface ILocationsActorRunResponder
    {
        void RespondToLocationsActorRun(int actorId, ILocationsActor actor);
    }
}
