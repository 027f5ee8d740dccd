/*
 * Handler that receives only the id of an actor that shuts down.
 */
namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public interface ILocationsActorShutdownHandler
    {
        void HandleLocationsActorShutdown(int actorId);
    }
}
