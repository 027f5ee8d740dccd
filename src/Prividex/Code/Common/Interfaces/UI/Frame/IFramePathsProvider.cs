/*
 * Supplies path strings for the forums, the map, the bug reporter and the info portal.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI.Frame
{
    public interface IFramePathsProvider
    {
        string GetPathToForums();

        string GetPathToMap();

        string GetPathToBugReporter();

        string GetPathToInfoPortal();
    }
}
