/*
 * Battlefield size choices, where Unset is 0 and so the default.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    public enum BattlefieldSizes
    {
        Unset,
        Small,
        Large,
    }
}
