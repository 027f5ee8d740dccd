using UnityEngine;

namespace SolroNex
{
    /// <summary>Texture helpers: a screenshot of what the main camera shows.</summary>
    public static class Texture2DExtensions
    {
        /// <summary>The bug report's screenshot: the main camera rendered into a screen-sized RGB24 texture.</summary>
        public static Texture2D MakeScreenshoot() => VelroLix.BugReportView.MakeScreenshoot();
    }
}
