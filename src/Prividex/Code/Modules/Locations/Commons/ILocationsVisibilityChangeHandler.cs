/*
 * Contract notified when a location, given by id, becomes visible or hidden.
 */
namespace Prividex.Code.Modules.Locations.Commons
{
    public interface ILocationsVisibilityChangeHandler
    {
        void HandleLocationVisibilityChange(int locationId, bool isNowVisible);
    }
}
