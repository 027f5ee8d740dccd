/*
 * Supplies directory paths, as strings, for item images, backgrounds and videos.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemPathsProvider
    {
        string GetPathToImagesDirectory();
        string GetPathToBackgroundsDirectory();
        string GetPathToVideosDirectory();
    }
}
