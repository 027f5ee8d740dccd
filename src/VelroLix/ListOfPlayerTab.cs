/*
 * Identifies the tabs of the player list by fixed integer values.
 */
namespace VelroLix
{
    public enum ListOfPlayerTab
    {
        Users = 0,
        Advisors = 1,
        Moderators = 2,
        Dealers = 3,
        Clan = 4,
        Friends = 5,
        Ignore = 6,
        Search = 7,
    }
}
