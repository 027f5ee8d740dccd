// Stand-in for UnityEngine's small services: Random, SystemInfo, JsonUtility (System.Text.Json over public and
// [SerializeField] fields), Resources and AssetBundle (no assets ship: nothing is found), TextAsset, GUIUtility's
// clipboard, the immediate-mode GUI (never drawn; OnGUI is not called) and UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random random = new System.Random();
        /// <summary>A float in [min, max], both ends included.</summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
        /// <summary>An int in [min, max); min when max is not above it.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : random.Next(minInclusive, maxExclusive);
        public static float value => (float)random.NextDouble();
    }

    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }

    public static class SystemInfo
    {
        /// <summary>
        /// A new id is made on each run of the process, so it changes every launch; Unity's
        /// deviceUniqueIdentifier stays the same on a device across runs.
        /// </summary>
        private static readonly string id = Guid.NewGuid().ToString("N");
        public static string deviceUniqueIdentifier => id;
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => "Stand-in PC";
        public static DeviceType deviceType => Application.isMobilePlatform ? DeviceType.Handheld : DeviceType.Desktop;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Always 0 in this stub, where Unity reports the processor's frequency in MHz.
        /// </summary>
        public static int processorFrequency => 0;
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static float batteryLevel => -1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static string graphicsDeviceVersion => "NULL 1.0";
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsMemorySize => 0;
        public static int graphicsShaderLevel => 50;
        public static int maxTextureSize => 16384;
    }

    /// <summary>Unity's JSON: the public fields and the [SerializeField] fields of a class or struct, not its properties.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions plain = Options(false), pretty = Options(true);

        private static JsonSerializerOptions Options(bool indented)
        {
            var resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(info =>
            {
                if (info.Kind != JsonTypeInfoKind.Object) return;
                info.Properties.Clear();
                for (var t = info.Type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                        if (info.Properties.Any(p => p.Name == f.Name)) continue;
                        var p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
                        p.Get = f.GetValue;
                        p.Set = f.SetValue;
                        info.Properties.Add(p);
                    }
                if (info.CreateObject == null && !info.Type.IsAbstract && !info.Type.IsInterface)
                    info.CreateObject = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(info.Type);
            });
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver, WriteIndented = indented, IncludeFields = true,
                NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals,
            };
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            return JsonSerializer.Deserialize(json, type, plain);
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] content;
        public TextAsset() : this("") { }
        public TextAsset(string text) { content = Encoding.UTF8.GetBytes(text ?? ""); }
        /// <summary>The stand-in's way to make an asset from a file's bytes.</summary>
        public TextAsset(byte[] bytes) { content = bytes ?? new byte[0]; }
        public string text => Encoding.UTF8.GetString(content);
        public byte[] bytes => content;
        public override string ToString() => text;
    }

    /// <summary>No Resources folder ships: loads find nothing.</summary>
    public static class Resources
    {
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
    }

    /// <summary>No bundles ship: a bundle holds nothing.</summary>
    public class AssetBundle : Object
    {
        public T LoadAsset<T>(string name) where T : Object => null;
    }

    public enum FocusType { Keyboard = 1, Passive = 2 }

    public class GUIUtility
    {
        /// <summary>The clipboard: kept in the stand-in.</summary>
        public static string systemCopyBuffer { get; set; } = "";
        private static int nextControl;
        private static readonly Dictionary<(Type, int), object> states = new Dictionary<(Type, int), object>();
        /// <summary>
        /// The counter only grows, so the same control gets a new id on every call; Unity hands out
        /// ids within each OnGUI pass, so a control keeps its id across events.
        /// </summary>
        public static int GetControlID(FocusType focus) => ++nextControl;
        public static object GetStateObject(Type t, int controlID)
            => states.TryGetValue((t, controlID), out var s) ? s : states[(t, controlID)] = Activator.CreateInstance(t);
    }

    public class GUIContent
    {
        public string text { get; set; }
        public GUIContent(string text) { this.text = text; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public bool wordWrap { get; set; }
        public GUIStyle() { }
        public GUIStyle(GUIStyle other) { wordWrap = other.wordWrap; normal = new GUIStyleState { textColor = other.normal.textColor }; }
    }

    public class GUISkin : ScriptableObject
    {
        public GUIStyle label { get; set; } = new GUIStyle();
        public GUIStyle button { get; set; } = new GUIStyle();
        public Font font { get; set; }
    }

    /// <summary>The immediate-mode GUI: the loop never calls OnGUI, so these only hand back what they were given.</summary>
    public class GUI
    {
        public delegate void WindowFunction(int id);
        private static GUISkin skinValue;
        public static GUISkin skin { get => skinValue ??= ScriptableObject.CreateInstance<GUISkin>(); set => skinValue = value; }
        public static Color color { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
    }

    public sealed class GUILayoutOption
    {
        internal GUILayoutOption() { }
    }

    public class GUILayout
    {
        /// <summary>
        /// The size given is dropped, so an option made by MinWidth, MaxWidth or MaxHeight carries
        /// no value, unlike Unity's, which holds the size for the layout.
        /// </summary>
        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption();
        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption();
        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption();
        public static void Label(string text, params GUILayoutOption[] options) { }
        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
        public static void Box(Texture image, params GUILayoutOption[] options) { }
        /// <summary>
        /// Never reports a click, where Unity returns true in the pass the button is clicked.
        /// </summary>
        public static bool Button(string text, params GUILayoutOption[] options) => false;
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => value;
        public static string TextField(string text, params GUILayoutOption[] options) => text;
        public static string TextArea(string text, params GUILayoutOption[] options) => text;
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) => value;
        public static void Space(float pixels) { }
        public static void BeginHorizontal(params GUILayoutOption[] options) { }
        public static void EndHorizontal() { }
        public static void BeginArea(Rect screenRect) { }
        public static void EndArea() { }
        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) => scrollPosition;
        public static void EndScrollView() { }
        /// <summary>
        /// The window function is never called and the rectangle comes back unchanged; Unity calls
        /// it to lay out the window's contents and returns the window's new rectangle.
        /// </summary>
        public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options) => screenRect;
    }

    public class GUILayoutUtility
    {
        /// <summary>
        /// The size is a fixed guess of 7 pixels per character by 20 high, so "Hello" gives 35 by
        /// 20 and null content gives 0 by 20; Unity measures the content with the given style.
        /// </summary>
        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => new Rect(0, 0, (content?.text?.Length ?? 0) * 7f, 20f);
        /// <summary>
        /// Always a 1 by 1 rectangle at the origin, where Unity returns the rectangle of the last
        /// control laid out.
        /// </summary>
        public static Rect GetLastRect() => new Rect(0, 0, 1, 1);
    }
}

namespace UnityEngine.Assertions
{
    public class AssertionException : Exception
    {
        public AssertionException(string message, string userMessage) : base(userMessage == null ? message : userMessage + "\n" + message) { }
    }

    /// <summary>A failed assertion throws AssertionException.</summary>
    public static class Assert
    {
        private static void Fail(string message, string userMessage) => throw new AssertionException(message, userMessage);

        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }
        public static void IsNull<T>(T value, string message = null) where T : class { if (!IsNullish(value)) Fail("Value was not Null", message); }
        public static void IsNotNull<T>(T value, string message = null) where T : class { if (IsNullish(value)) Fail("Value was Null", message); }

        private static bool IsNullish(object value) => value == null || (value is Object o && !o);
    }
}
