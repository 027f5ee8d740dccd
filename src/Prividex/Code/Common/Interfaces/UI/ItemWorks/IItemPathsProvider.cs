/*
 * Supplies directory paths for item images, backgrounds and videos.
 */
namespace Prividex.Code.Common.Interfaces.UI.ItemWorks
{
    public interface IItemPathsProvider
    {
        string GetPathToImagesDirectory();
        
        string GetPathToBackgroundsDirectory();

        string GetPathToVideosDirectory();
    }
}
