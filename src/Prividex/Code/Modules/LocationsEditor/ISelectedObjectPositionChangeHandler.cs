/*
 * Editor handler contract notified, with no arguments, when the selected object's position
 * changes.
 */
namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface ISelectedObjectPositionChangeHandler : ILocationsEditorHandler
    {
        void HandleSelectedObjectPositionChange();
    }
}
