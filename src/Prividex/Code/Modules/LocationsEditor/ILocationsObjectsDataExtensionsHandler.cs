/*
 * Public contract, outside the ILocationsEditorHandler family, that receives lists of
 * LocationsObjectType from the data extension root.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.LocationsEditor
{
    public interface ILocationsObjectsDataExtensionsHandler
    {
        void HandleLocationsObjectsDataExtensions(List<LocationsEditorDataExtensionRoot.LocationsObjectType> datas);
    }
}
