/*
 * Contract for receiving the connection and player settings in LocationsParameters.
 */
namespace Prividex.Code.Modules.Locations.Commons
{

    public interface ILocationsParametersHandler
    {
        void HandleLocationsParameters(LocationsParameters locationsParameters);
    }

}
