/*
 * Gives the path of the directory that holds battle buff images.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleBuffsPathsProvider {
        string GetPathToBattleBuffsImageDirectory();
    }
}
