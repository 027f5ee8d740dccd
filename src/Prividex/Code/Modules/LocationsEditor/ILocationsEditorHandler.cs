namespace Prividex.Code.Modules.LocationsEditor
{
    /// <summary>
    /// A part of the editor that the connector registers in the editor's registry, so the editor finds it among the
    /// handlers of its kind (the interfaces extending this one).
    /// </summary>
    internal interface ILocationsEditorHandler
    {
    }
}
