/*
 * Contract for receiving the editor's whole list of action data in one call.
 */
using System.Collections.Generic;

namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface IActionsDatasHandler
    {
        void HandleActionsDatas(List<LocationsEditorActionData> actionsDatas);
    }
}
