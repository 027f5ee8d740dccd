/*
 * Editor handler contract that receives the full list of action icon data at once.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface IActionsIconsDatasHandler: ILocationsEditorHandler
    {
        void HandleActionsIconsDatas(List<LocationsEditorActionIconData> actionsIconsDatas);
    }
}
