/*
 * Editor handler contract that receives a LocationData instance to act on.
 */
using Prividex.Code.Modules.Locations.Commons;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface ILocationDataHandler: ILocationsEditorHandler
    {
        void HandleLocationData(LocationData locationData);
    }
}
