/*
 * Filter toggle kinds with fixed integer values, where None is zero.
 */
namespace ZenbeRix.Scripts.BonusSets
{
    public enum ToggleType
    {
        None            = 0,
        Game            = 1,
        MyClan          = 2,
        Clan            = 3,
        Level           = 4,
        Artefact        = 5,
        Individual      = 6
    }
}
