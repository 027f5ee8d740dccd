/*
 * Race values numbered by declaration order, with Bot variants after the plain ones and All as 6.
 */
namespace Prividex.Code.Common.EnumsAndConstants
{
    public enum Races
    {
        Unset,
        Dwarf,
        Human,
        BotUnset,
        BotDwarf,
        BotHuman,
        All,
    }
}
