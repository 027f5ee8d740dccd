/*
 * Supplies a single string path to paperdoll data.
 */
namespace Prividex.Code.Common.Abstractions.UI.Paperdoll
{
    public interface IPaperdollPathsProvider
    {
        string GetPathToPaperdollData();
    }
}
