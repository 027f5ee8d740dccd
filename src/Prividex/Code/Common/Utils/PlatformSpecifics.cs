/*
 * Returns a name for the current Unity runtime platform, in lowercase or PascalCase, by handing
 * one candidate value per platform to a generic switch on Application.platform. The two getters
 * differ only in which set of constants they pass, and the switch picks the one that matches the
 * running platform. Editor sessions on any host OS resolve to the editor value rather than to the
 * OS name. Platforms outside the listed cases throw.
 */
namespace Prividex.Code.Common.Utils
{
    /// <summary>
    /// Provides platform-specific information.
    /// </summary>
    public static class PlatformSpecifics
    {
        #region Members

        //Suffixes
        public const string WebGLLowerCase = "webgl";
        public const string WindowsLowerCase = "windows";
        public const string LinuxLowerCase = "linux";
        public const string MacOSLowerCase = "macos";
        public const string AndroidLowerCase = "android";
        public const string IosLowerCase = "ios";
        public const string EditorLowerCase = "editor";

        public const string WebGLPascalCase = "WebGL";
        public const string WindowsPascalCase = "Windows";
        public const string Windows64PascalCase = "Windows64";
        public const string LinuxPascalCase = "Linux";
        public const string MacOSPascalCase = "MacOS";
        public const string AndroidPascalCase = "Android";
        public const string IosPascalCase = "Ios";
        public const string EditorPascalCase = "Editor";

        #endregion


        #region Internal API

        /// <summary>
        /// Runs one of several code-paths to return a result based on the the current runtime platform.
        /// See: https://docs.unity3d.com/ScriptReference/Application-platform.html
        /// </summary>
        /// <returns></returns>
        public static T SwitchRuntimePlatform<T>(T webGLCase, T windowsCase, T linuxCase, T macOSCase, T androidCase, T iosCase, T editorCase)
        {
            // All seven arguments are evaluated before this switch runs and only one is returned,
            // which costs nothing for the constant strings passed here.
            switch (UnityEngine.Application.platform)
            {
                case UnityEngine.RuntimePlatform.Android:
                    return androidCase;
                case UnityEngine.RuntimePlatform.IPhonePlayer:
                    return iosCase;
                // The Windows, macOS and Linux editors all return editorCase, so play mode inside
                // the editor never yields the host OS value.
                case UnityEngine.RuntimePlatform.WindowsEditor:
                case UnityEngine.RuntimePlatform.OSXEditor:
                case UnityEngine.RuntimePlatform.LinuxEditor:
                    return editorCase;

                case UnityEngine.RuntimePlatform.WindowsPlayer:
                    return windowsCase;
                case UnityEngine.RuntimePlatform.LinuxPlayer:
                    return linuxCase;
                case UnityEngine.RuntimePlatform.OSXPlayer:
                    return macOSCase;
                case UnityEngine.RuntimePlatform.WebGLPlayer:
                    return webGLCase;

                // Any other RuntimePlatform value throws instead of falling back, so callers must
                // handle the exception or run only on the listed players.
                default:
                    throw new System.Exception(string.Format("Application platform '{0}' is not supported, sorry.", UnityEngine.Application.platform));
            }
        }

        /// <summary>
        /// Gets the lowercase platform suffix for the current runtime platform.
        /// See: https://docs.unity3d.com/ScriptReference/Application-platform.html
        /// </summary>
        /// <returns></returns>
        public static string GetRuntimePlatformSuffixLowercase()
        {
            // The arguments are positional and all strings, so swapping two compiles without error
            // but breaks the mapping; for example, an Android player returns "android" only
            // because AndroidLowerCase is in the androidCase slot.
            return SwitchRuntimePlatform<string>(WebGLLowerCase, WindowsLowerCase, LinuxLowerCase, MacOSLowerCase, AndroidLowerCase, IosLowerCase, EditorLowerCase);
        }

        /// <summary>
        /// Gets the PlatformPascalCase for the current runtime platform.
        /// See: https://docs.unity3d.com/ScriptReference/Application-platform.html
        /// </summary>
        /// <returns></returns>
        public static string GetRuntimePlatformSuffixPascalCase()
        {
            // Uses the same slot order as the lowercase getter; a Windows player gets
            // WindowsPascalCase ("Windows") here.
            return SwitchRuntimePlatform<string>(WebGLPascalCase, WindowsPascalCase, LinuxPascalCase, MacOSPascalCase, AndroidPascalCase, IosPascalCase, EditorPascalCase);
        }

        #endregion
    }
}
