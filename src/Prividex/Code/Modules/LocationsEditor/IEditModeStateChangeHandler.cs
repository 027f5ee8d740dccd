/*
 * Editor handler contract notified with the new mode whenever the edit mode changes.
 */
namespace Prividex.Code.Modules.LocationsEditor
{

    internal interface IEditModeStateChangeHandler : ILocationsEditorHandler
    {
        void HandleEditModeStateChange(LocationsEditorEditModes newEditMode);
    }
}
