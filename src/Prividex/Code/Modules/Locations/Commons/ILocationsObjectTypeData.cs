/*
 * Read-only description of a location object type: identifiers, display text, asset URLs and
 * reload settings. Compare tests two such descriptions against each other.
 */
namespace Prividex.Code.Modules.Locations.Commons
{

    public interface ILocationsObjectTypeData
    {
        string Description    { get; }
        int    TypeId         { get; }
        int    Hit_area       { get; }
        string HitAreaUrl     { get; }
        string IconUrl        { get; }
        string Name           { get; }
        string Title          { get; }
        string Reload         { get; }
        string Reload_period  { get; }
        string No_quest       { get; }

        bool Compare(ILocationsObjectTypeData data);
    }

}
