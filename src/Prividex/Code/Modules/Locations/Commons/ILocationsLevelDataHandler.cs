/*
 * Contract for receiving a LocationsLevelData holding the array of locations.
 */
namespace Prividex.Code.Modules.Locations.Commons
{

    public interface ILocationsLevelDataHandler
    {
        void HandleLocationsLevelData(LocationsLevelData levelData);
    }

}
