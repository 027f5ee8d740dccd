/*
 * Supplies the path of the directory holding battle buff images.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleBuffsPathsProvider
    {
        string GetPathToBattleBuffsImageDirectory();
    }
}
