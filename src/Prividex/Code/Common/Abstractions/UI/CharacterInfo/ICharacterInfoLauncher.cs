/*
 * Opens character info for the player with the given id.
 */
namespace Prividex.Code.Common.Abstractions.UI.CharacterInfo
{
    public interface ICharacterInfoLauncher
    {
        void LaunchCharacterInfo(long playerId);
    }
}
