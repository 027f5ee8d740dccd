/*
 * Callback that receives the new location id when the current player's location changes.
 */
namespace Prividex.Code.Modules.Locations.Actors.Abstractions
{
    public interface ICurrentPlayerLocationChangeResponder
    {
        void RespondToCurrentPlayerLocationChange(int newLocationId);
    }
}
