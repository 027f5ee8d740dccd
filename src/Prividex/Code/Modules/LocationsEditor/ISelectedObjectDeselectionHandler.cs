/*
 * Editor handler contract notified, with no arguments, when the selected object is deselected.
 */
namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface ISelectedObjectDeselectionHandler : ILocationsEditorHandler
    {
        void HandleSelectedObjectDeselection();
    }
}
