/*
 * Provides paths to the forums, map, bug reporter and info portal.
 */
namespace Prividex.Code.Common.Abstractions.UI.Frame
{
    public interface IFramePathsProvider
    {
        string GetPathToForums();
        string GetPathToMap();
        string GetPathToBugReporter();
        string GetPathToInfoPortal();
    }
}
