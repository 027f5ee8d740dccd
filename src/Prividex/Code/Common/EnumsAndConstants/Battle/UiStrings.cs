/*
 * Two UI string entries: SuperGame is 0 and SinglePlayerAvatarText is 1.
 */
namespace Prividex.Code.Common.EnumsAndConstants.Battle
{
    public enum UiStrings
    {
        SuperGame,
        SinglePlayerAvatarText,
    }
}
