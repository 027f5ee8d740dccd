/*
 * Editor handler contract told which ILocationsObject has just been selected.
 */
using Prividex.Code.Modules.Locations.Objects.Abstractions;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface IObjectSelectionHandler: ILocationsEditorHandler
    {
        void HandleObjectSelection(ILocationsObject locationsObject);
    }
}
