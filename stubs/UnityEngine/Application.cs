// Stand-in for UnityEngine.Application, Screen, PlayerPrefs and the platform enums: values kept, PlayerPrefs in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
        PS4 = 25, XboxOne = 27, tvOS = 31, Switch = 32
    }

    public enum SystemLanguage
    {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24, Lithuanian = 25,
        Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31, Slovak = 32, Slovenian = 33,
        Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39, ChineseSimplified = 40,
        ChineseTraditional = 41, Unknown = 42
    }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        internal static bool quitRequested;
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Func<bool> wantsToQuit;
        public static event Action<bool> focusChanged;

        /// <summary>
        /// This is settable and is LinuxPlayer unless set. Unity's is read-only and reports the
        /// real platform, and here isEditor and isMobilePlatform follow whatever is set.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static bool isEditor => platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.LinuxEditor;
        public static bool isMobilePlatform => platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer;
        /// <summary>
        /// This is always true here, while in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying => true;
        private static bool focused = true;
        /// <summary>Setting it (the player's window gaining or losing focus) sends OnApplicationFocus to every behaviour.</summary>
        public static bool isFocused
        {
            get => focused;
            set
            {
                if (focused == value) return;
                focused = value;
                focusChanged?.Invoke(value);
                foreach (var b in Engine.EngineLoop.behaviours.ToList())
                    if (b && b.isActiveAndEnabled) Engine.Lifecycle.CallWith(b, "OnApplicationFocus", value);
            }
        }
        public static bool isBatchMode => true;
        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;
        public static string version { get; set; } = "1.0";
        public static string unityVersion => "2021.3.0f1";
        public static string productName { get; set; } = "Game";
        public static string companyName { get; set; } = "";
        public static string identifier { get; set; } = "";
        public static string absoluteURL { get; set; } = "";
        public static string dataPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Data");
        public static string streamingAssetsPath => Path.Combine(dataPath, "StreamingAssets");
        public static string persistentDataPath { get; set; } = Path.Combine(Path.GetTempPath(), "game-client");
        public static string temporaryCachePath => Path.Combine(Path.GetTempPath(), "game-client-cache");
        /// <summary>
        /// This is fixed here, whereas Unity reports the device's current connection, NotReachable
        /// included.
        /// </summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ThreadPriority backgroundLoadingPriority { get; set; }

        /// <summary>The stand-in's record of the URLs the program asked to open.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>
        /// Nothing is opened here, unlike Unity, which hands the URL to the system; the call is
        /// only recorded and logged.
        /// </summary>
        public static void OpenURL(string url) { OpenedUrls.Add(url); Debug.Log("Application.OpenURL: " + url); }

        /// <summary>The stand-in's record of the scripts the program asked the web page to run (there is no page).</summary>
        public static readonly List<string> ExternalCalls = new List<string>();
        public static void ExternalEval(string script) => ExternalCalls.Add(script);
        public static void ExternalCall(string functionName, params object[] args) => ExternalCalls.Add(functionName + "(" + string.Join(", ", args) + ")");

        public static void Quit() => Quit(0);
        /// <summary>
        /// The process goes on running and exitCode is ignored, whereas Unity ends the player here.
        /// </summary>
        public static void Quit(int exitCode)
        {
            if (quitRequested) return;
            // A handler that throws ends Quit with its exception here, while Unity logs it and
            // goes on to the other handlers. As in Unity, the first handler that returns false
            // cancels the quit.
            if (wantsToQuit != null && wantsToQuit.GetInvocationList().Cast<Func<bool>>().Any(f => !f())) return;
            quitRequested = true;
            quitting?.Invoke();
            foreach (var b in Engine.EngineLoop.behaviours.ToList())
                if (b) Engine.Lifecycle.Call(b, "OnApplicationQuit");
        }

        /// <summary>As a process exit: the handlers the program added go with it.</summary>
        internal static void Reset() { wantsToQuit = null; quitting = null; logMessageReceived = null; logMessageReceivedThreaded = null; focused = true; }

        /// <summary>Whether Quit has been called (the stand-in's own member, read by the start and tests).</summary>
        public static bool IsQuitting => quitRequested;

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            // As the engine does, a handler that throws is reported on the console and the others still run.
            foreach (var handler in (logMessageReceived?.GetInvocationList() ?? new Delegate[0]).Concat(logMessageReceivedThreaded?.GetInvocationList() ?? new Delegate[0]))
            {
                try { ((LogCallback)handler)(condition, stackTrace, type); }
                catch (Exception e) { Console.WriteLine("[Exception] in a log handler: " + e.Message); }
            }
        }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen = 0, FullScreenWindow = 1, MaximizedWindow = 2, Windowed = 3 }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public RefreshRate refreshRateRatio { get; set; }
    }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0 : (double)numerator / denominator;
    }

    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 96;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; }
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.Windowed;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0, 0, width, height);
        /// <summary>
        /// This is built from the window's width and height with a fixed 60 Hz. Unity, when
        /// windowed, gives the desktop's resolution instead.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60, refreshRateRatio = new RefreshRate { numerator = 60, denominator = 1 } };
        public static Resolution[] resolutions => new[] { currentResolution };
        /// <summary>
        /// The change applies at once here, while Unity applies a resolution change only when the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; fullScreen = mode != FullScreenMode.Windowed; }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string file = Path.Combine(Path.GetTempPath(), "game-client-playerprefs.txt");

        /// <summary>The stand-in's own member: where the values are kept (the start or a test sets it).</summary>
        public static string FilePath
        {
            get => file;
            set { file = value; values = null; }
        }

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(file))
                    foreach (var line in File.ReadAllLines(file))
                    {
                        var tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        private static string Unescape(string s) => System.Text.RegularExpressions.Regex.Replace(s, @"\\(.)", m => m.Groups[1].Value switch { "t" => "\t", "n" => "\n", "r" => "\r", var c => c });

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) { Values.Remove(key); Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static int GetInt(string key) => GetInt(key, 0);
        /// <summary>
        /// Values are kept as text, so after SetString("k", "5") a call to GetInt("k") gives 5
        /// here. Unity keeps each key's type and gives the default in that case.
        /// </summary>
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out var v) && int.TryParse(v, out var i) ? i : defaultValue;
        public static float GetFloat(string key) => GetFloat(key, 0f);
        public static float GetFloat(string key, float defaultValue) => Values.TryGetValue(key, out var v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? f : defaultValue;
        /// <summary>
        /// Each set and delete writes the whole file at once. Unity keeps changes in memory until
        /// Save or a normal quit.
        /// </summary>
        public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value.ToString("R", System.Globalization.CultureInfo.InvariantCulture); Save(); }

        public static void Save()
        {
            var dir = Path.GetDirectoryName(file);
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllLines(file, Values.Select(p => Escape(p.Key) + "\t" + Escape(p.Value)));
        }
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static bool enabled { get; set; } = true;
        public static bool deviceStatsEnabled { get; set; } = true;
    }

    public static class PerformanceReporting
    {
        public static bool enabled { get; set; } = true;
    }
}
