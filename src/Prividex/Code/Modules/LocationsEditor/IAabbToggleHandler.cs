/*
 * Contract for editor handlers told when AABB display is switched on or off.
 */
namespace Prividex.Code.Modules.LocationsEditor
{
    internal interface IAabbToggleHandler: ILocationsEditorHandler
    {
        void HandleAabbToggle(bool isAabbNowOn);
    }
}
