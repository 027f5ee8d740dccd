/*
 * Opens character info for the player with the given id.
 */
namespace Prividex.Code.Common.Interfaces.UI.CharacterInfo
{
    public interface ICharacterInfoLauncher
    {
        void LaunchCharacterInfo(long playerId);
    }
}
