// Stand-in for UnityEngine's cameras, renderers, particle systems, sorting layers, displays and quality settings:
// values are kept and nothing is drawn; a camera maps screen and world points with a plain orthographic model.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>
        /// Starts orthographic here; a new Unity camera starts in perspective.
        /// </summary>
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        /// <summary>
        /// Does nothing here; Unity renders the camera's view into its target.
        /// </summary>
        public void Render() { }

        /// <summary>Screen pixels (origin bottom left) to world: the camera's position is the screen's center, orthographicSize half its height.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Neither the orthographic flag nor the camera's rotation is read here; Unity applies
            // the camera's full transform, and for a perspective camera scales by distance and
            // field of view.
            var c = transform.position;
            return new Vector3(c.x + (p.x / pixelWidth - 0.5f) * 2f * orthographicSize * aspect,
                c.y + (p.y / pixelHeight - 0.5f) * 2f * orthographicSize, c.z + p.z);
        }
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var c = transform.position;
            return new Vector3(((w.x - c.x) / (2f * orthographicSize * aspect) + 0.5f) * pixelWidth,
                ((w.y - c.y) / (2f * orthographicSize) + 0.5f) * pixelHeight, w.z - c.z);
        }
        public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), transform.forward);
    }

    public class Renderer : Component
    {
        private Material ownMaterial;
        public bool enabled { get; set; } = true;
        /// <summary>
        /// True here whenever the renderer is enabled and its object is active; Unity reports true
        /// only while some camera sees it.
        /// </summary>
        public bool isVisible => enabled && gameObject.activeInHierarchy;
        public Material sharedMaterial { get; set; }
        /// <summary>The renderer's own copy of its shared material, made on first use as Unity does.</summary>
        public Material material
        {
            get => ownMaterial ??= sharedMaterial == null ? null : new Material(sharedMaterial);
            set { ownMaterial = value; sharedMaterial = value; }
        }
        /// <summary>
        /// Only the first material is kept, so setting two gives back one; Unity keeps the whole
        /// array.
        /// </summary>
        public Material[] materials { get => material == null ? new Material[0] : new[] { material }; set => material = value?.FirstOrDefault(); }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get => SortingLayer.IDToName(sortingLayerID); set => sortingLayerID = SortingLayer.NameToID(value); }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Matrix4x4 worldToLocalMatrix => transform.worldToLocalMatrix;
    }

    public class SpriteRenderer : Renderer, Engine.IShowable
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                var s = Vector3.Scale(sprite.bounds.size, transform.lossyScale);
                return new Bounds(transform.position, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
        string Engine.IShowable.Shows() => enabled && sprite != null ? "sprite:" + sprite.name : null;
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];
        public int positionCount { get => positions.Length; set => Array.Resize(ref positions, value); }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public void SetPosition(int index, Vector3 position) => positions[index] = position;
        public Vector3 GetPosition(int index) => positions[index];
        public void SetPositions(Vector3[] values) { positions = (Vector3[])values.Clone(); }
    }

    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        /// <summary>The main module: its values live on the particle system, so a copy of the struct sets them.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem s;
            internal MainModule(ParticleSystem system) { s = system; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
        }

        private MinMaxCurve startLifetime = 5f;
        private bool playing, paused;
        public MainModule main => new MainModule(this);
        public bool isPlaying => playing && !paused;
        public bool isPaused => paused;
        public void Play() { playing = true; paused = false; }
        public void Stop() { playing = false; paused = false; }
        public void Pause() { if (playing) paused = true; }
    }

    public struct SortingLayer
    {
        /// <summary>The stand-in's own member: the project's sorting layers (a project setting the start fills), bottom first.</summary>
        public static readonly List<string> ProjectLayerNames = new List<string> { "Default" };
        public int id => ProjectLayerNames.IndexOf(name);
        public string name { get; private set; }
        public static SortingLayer[] layers => ProjectLayerNames.Select(n => new SortingLayer { name = n }).ToArray();
        /// <summary>
        /// Ids here are places in the list, and an unknown name gives 0; Unity's ids are unique
        /// numbers not tied to the order, with only Default at 0.
        /// </summary>
        public static int NameToID(string name) => Math.Max(0, ProjectLayerNames.IndexOf(name));
        public static string IDToName(int id) => id >= 0 && id < ProjectLayerNames.Count ? ProjectLayerNames[id] : "Default";
    }

    [Serializable]
    public struct LayerMask
    {
        private int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { mask = intVal };
    }

    public class Display
    {
        public static Display main { get; } = new Display();
        public static Display[] displays { get; } = { main };
        public bool active => true;
        public int renderingWidth => Screen.width;
        public int renderingHeight => Screen.height;
        /// <summary>
        /// Gives the screen size here; Unity gives the display's native resolution.
        /// </summary>
        public int systemWidth => Screen.width;
        public int systemHeight => Screen.height;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    public static class ColorUtility
    {
        private static readonly Dictionary<string, Color32> named = new Dictionary<string, Color32>(StringComparer.OrdinalIgnoreCase)
        {
            ["red"] = new Color32(255, 0, 0, 255), ["cyan"] = new Color32(0, 255, 255, 255), ["blue"] = new Color32(0, 0, 255, 255),
            ["darkblue"] = new Color32(0, 0, 160, 255), ["lightblue"] = new Color32(173, 216, 230, 255), ["purple"] = new Color32(128, 0, 128, 255),
            ["yellow"] = new Color32(255, 255, 0, 255), ["lime"] = new Color32(0, 255, 0, 255), ["fuchsia"] = new Color32(255, 0, 255, 255),
            ["magenta"] = new Color32(255, 0, 255, 255), ["white"] = new Color32(255, 255, 255, 255), ["silver"] = new Color32(192, 192, 192, 255),
            ["grey"] = new Color32(128, 128, 128, 255), ["gray"] = new Color32(128, 128, 128, 255), ["black"] = new Color32(0, 0, 0, 255),
            ["orange"] = new Color32(255, 165, 0, 255), ["brown"] = new Color32(165, 42, 42, 255), ["maroon"] = new Color32(128, 0, 0, 255),
            ["green"] = new Color32(0, 128, 0, 255), ["olive"] = new Color32(128, 128, 0, 255), ["navy"] = new Color32(0, 0, 128, 255),
            ["teal"] = new Color32(0, 128, 128, 255), ["aqua"] = new Color32(0, 255, 255, 255),
        };

        /// <summary>Reads #RGB, #RGBA, #RRGGBB, #RRGGBBAA and the named colors.</summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(htmlString)) return false;
            if (named.TryGetValue(htmlString, out var c)) { color = c; return true; }
            if (htmlString[0] != '#') return false;
            var hex = htmlString.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(ch => new string(ch, 2)));
            if ((hex.Length != 6 && hex.Length != 8) || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var v)) return false;
            if (hex.Length == 6) v = v << 8 | 0xFF;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }

        public static string ToHtmlStringRGB(Color color) { Color32 c = color; return $"{c.r:X2}{c.g:X2}{c.b:X2}"; }
        public static string ToHtmlStringRGBA(Color color) { Color32 c = color; return $"{c.r:X2}{c.g:X2}{c.b:X2}{c.a:X2}"; }
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Direct3D11 = 2, Null = 4, OpenGLES2 = 8, OpenGLES3 = 11, Metal = 16, OpenGLCore = 17, Direct3D12 = 18, Vulkan = 21 }
}
