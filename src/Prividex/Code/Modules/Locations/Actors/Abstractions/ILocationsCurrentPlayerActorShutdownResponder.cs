/*
 * Callback with no arguments, signalling that the current player's actor shut down.
 */
namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public interface ILocationsCurrentPlayerActorShutdownResponder
    {
        void RespondToLocationsCurrentPlayerActorShutdown();
    }
}
