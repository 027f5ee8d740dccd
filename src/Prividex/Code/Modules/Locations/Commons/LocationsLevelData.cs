/*
 * Holds the array of locations for a level. Clear drops it by setting it to null.
 */
namespace Prividex.Code.Modules.Locations.Commons
{
    public class LocationsLevelData
    {
        public LocationData[] Locations { get; set; }

        public void Clear()
        {
            Locations = null;
        }
    }
}
