using System;
using UnityEngine;

namespace Prividex.Code.Common.Utils
{
    /// <summary>
    /// Returns the right PVR suffix for the current platform at runtime.
    /// </summary>
    public static class PvrSuffix
    {
        /// <summary>
        /// Returns the compressed graphics format that should be used in a PVR on this platform given the runtime platform.
        /// To be used to load the correct textures for a platform.
        /// </summary>
        /// <returns></returns>
        public static string GetSuffix()
        {
            // The mobile cases return ETC2 and the desktop, editor and WebGL cases return DXT5;
            // other platforms throw instead of falling back to a default.
            switch (Application.platform)
            {
                // Mobile
                case RuntimePlatform.Android:
                    return "etc2_pvr";
                case RuntimePlatform.IPhonePlayer:
                    return "etc2_pvr";

                // Desktop
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                    // The editor uses the desktop suffix, so loading in the editor uses the same
                    // texture files as desktop players.
                    return "dxt5_pvr";

                // Browser
                case RuntimePlatform.WebGLPlayer:
                    return "dxt5_pvr";

                default:
                    throw new Exception(string.Format("Application platform '{0}' is not supported, sorry.", Application.platform));
            }
        }

        /// <summary>
        /// Gets dxt1_pvr for desktop and browser, etc2_pvr for mobile.
        /// </summary>
        /// <returns></returns>
        public static string GetSuffixForLocationsBackgrounds()
        {
            // This matches GetSuffix in its platform grouping but returns DXT1 instead of DXT5 for
            // desktop, editor and WebGL, so location backgrounds need a dxt1_pvr file for those
            // platforms.
            switch (Application.platform)
            {
                // Mobile
                case RuntimePlatform.Android:
                    return "etc2_pvr";
                case RuntimePlatform.IPhonePlayer:
                    return "etc2_pvr";

                // Desktop
                case RuntimePlatform.WindowsEditor:
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.LinuxEditor:
                case RuntimePlatform.LinuxPlayer:
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.WindowsPlayer:
                    return "dxt1_pvr";

                // Browser
                case RuntimePlatform.WebGLPlayer:
                    return "dxt1_pvr";

                default:
                    // Unlisted platforms throw here in the same way as in GetSuffix.
                    throw new Exception(string.Format("Application platform '{0}' is not supported, sorry.", Application.platform));
            }
        }
    }
}
