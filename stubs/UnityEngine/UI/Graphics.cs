// Stand-in for Unity's UI graphics (UnityEngine.UI Graphic, Image, RawImage, Text, GraphicRaycaster) and the UI
// module's Canvas, CanvasGroup, CanvasRenderer, RectTransformUtility and Font: they keep the values set and draw nothing.
// Screen points are taken as world points (an overlay canvas at scale 1).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Engine;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public float planeDistance { get; set; } = 100f;
        public Canvas rootCanvas { get { var c = this; foreach (var p in GetComponentsInParent<Canvas>(true)) c = p; return c; } }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }

    public sealed class CanvasRenderer : Component { }

    public static class RectTransformUtility
    {
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        /// <summary>
        /// The camera is ignored in this stub; Unity uses it to cast the screen point onto the
        /// rectangle's plane for camera and world-space canvases.
        /// </summary>
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => rect != null && rect.rect.Contains((Vector2)rect.InverseTransformPoint(screenPoint));

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // Always true in this stub; Unity returns false when the screen point's ray misses the
            // rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }

        /// <summary>The bounds of the object's rectangles (its own and its children's) in its own local space.</summary>
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans)
        {
            var corners = new Vector3[4];
            var points = new List<Vector3>();
            foreach (var r in trans.GetComponentsInChildren<RectTransform>(false))
            {
                r.GetWorldCorners(corners);
                points.AddRange(corners.Select(trans.InverseTransformPoint));
            }
            if (points.Count == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var min = new Vector3(points.Min(p => p.x), points.Min(p => p.y), points.Min(p => p.z));
            var max = new Vector3(points.Max(p => p.x), points.Max(p => p.y), points.Max(p => p.z));
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class Font : Object
    {
        /// <summary>
        /// Always empty in this stub; Unity returns the names of the fonts installed on the system.
        /// </summary>
        public static string[] GetOSInstalledFontNames() => new string[0];
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Material m_Material;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public Canvas canvas => GetComponentInParent<Canvas>();
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic, IShowable
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

        public override void SetNativeSize()
        {
            // Uses a fixed reference of 100 pixels per unit; Unity reads the canvas's reference
            // pixels per unit and also sets anchorMax to anchorMin first.
            if (m_Sprite && rectTransform != null) rectTransform.sizeDelta = m_Sprite.rect.size * (100f / m_Sprite.pixelsPerUnit);
        }

        public string Shows() => string.Join(" ", new[] { m_Sprite ? $"sprite={m_Sprite.name}" : null, m_FillAmount < 1f ? $"fill={m_FillAmount:0.###}" : null }.Where(s => s != null));
    }

    public class RawImage : MaskableGraphic, IShowable
    {
        [SerializeField] private Texture m_Texture;
        [SerializeField] private Rect m_UVRect = new Rect(0, 0, 1, 1);
        public Texture texture { get => m_Texture; set => m_Texture = value; }
        public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }

        public override void SetNativeSize()
        {
            if (m_Texture && rectTransform != null) rectTransform.sizeDelta = new Vector2(m_Texture.width * uvRect.width, m_Texture.height * uvRect.height);
        }

        public string Shows() => m_Texture ? $"texture={m_Texture.name}" : null;
    }

    public class Text : MaskableGraphic, IShowable
    {
        [SerializeField] protected string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public virtual string Shows() => TextSize.Show(m_Text);
    }

    /// <summary>The stand-in's rough text measure: glyphs half the font size wide, lines 1.2 times its height, tags not counted.</summary>
    internal static class TextSize
    {
        /// <summary>A text as dump prints it: quoted, on one line.</summary>
        public static string Show(string text) => string.IsNullOrEmpty(text) ? null : "\"" + text.Replace("\r", "").Replace("\n", "\\n") + "\"";
        public static string Plain(string text) => text == null ? "" : System.Text.RegularExpressions.Regex.Replace(text, "<[^<>]*>", "");
        public static float Width(string text, float fontSize) => Plain(text).Split('\n').Max(l => l.Length) * fontSize * 0.5f;
        public static float Height(string text, float fontSize, float width)
        {
            var lines = Plain(text).Split('\n').Sum(l => Math.Max(1, (int)Math.Ceiling(l.Length * fontSize * 0.5f / Math.Max(width, fontSize))));
            return lines * fontSize * 1.2f;
        }
    }

    public class GraphicRaycaster : UIBehaviour { }

    public static class GraphicRegistry
    {
        public static IList<Graphic> GetGraphicsForCanvas(Canvas canvas)
            => canvas ? canvas.GetComponentsInChildren<Graphic>().Where(g => g.canvas == canvas).ToList() : new List<Graphic>();
    }
}
