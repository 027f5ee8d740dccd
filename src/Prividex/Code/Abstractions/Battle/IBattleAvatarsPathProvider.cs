/*
 * Supplies the path of the directory holding battle avatars.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAvatarsPathProvider
    {
        string GetPathToBattleAvatarsDirectory();
    }
}
