/*
 * Editor edit modes, where None is the enum's default value of zero.
 */
namespace Prividex.Code.Modules.LocationsEditor
{
    internal enum LocationsEditorEditModes
    {
        None,
        Access,
        Viscosity,
        RacePassability,
        Pivot,
        Level
    }
}
