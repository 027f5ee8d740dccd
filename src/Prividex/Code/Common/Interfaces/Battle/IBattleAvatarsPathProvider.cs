/*
 * Gives the path of the directory that holds battle avatars.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleAvatarsPathProvider {
        string GetPathToBattleAvatarsDirectory();
    }
}
