// Stand-in for Unity's UI layout (UnityEngine.UI layout groups, ContentSizeFitter, AspectRatioFitter, LayoutElement,
// LayoutRebuilder, LayoutUtility, the ILayout* interfaces) and UnityEngine.RectOffset: the stand-in's own groups keep their
// values and compute nothing; a rebuild runs the layout elements and controllers it finds (such as the project's own groups).
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
    }
}

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get; set; } = true;
        public bool childForceExpandHeight { get; set; } = true;
        public bool childControlWidth { get; set; } = true;
        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100, 100);
        [SerializeField] protected Vector2 m_Spacing;
        [SerializeField] protected int m_ConstraintCount = 2;
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
        public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
        public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = value; }
    }

    /// <summary>
    /// Has no fit settings and resizes nothing in this stub; Unity's fitter sets the rectangle's
    /// size from its layout sizes on each rebuild.
    /// </summary>
    public class ContentSizeFitter : UIBehaviour { }

    /// <summary>
    /// Keeps only the ratio in this stub; Unity's fitter also resizes the rectangle to match it.
    /// </summary>
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] private float m_AspectRatio = 1f;
        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
    }

    public interface ILayoutElement
    {
        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController { }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] private bool m_IgnoreLayout;
        [SerializeField] private float m_MinWidth = -1, m_MinHeight = -1, m_PreferredWidth = -1, m_PreferredHeight = -1;
        public virtual bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
        public virtual float flexibleWidth { get; set; } = -1;
        public virtual float flexibleHeight { get; set; } = -1;
        /// <summary>
        /// Fixed at 1 in this stub; Unity's LayoutElement lets layoutPriority be set, with 1 as its
        /// default.
        /// </summary>
        public virtual int layoutPriority => 1;
        public virtual void CalculateLayoutInputHorizontal() { }
        public virtual void CalculateLayoutInputVertical() { }
    }

    /// <summary>A rectangle's layout sizes: of its enabled layout elements, those of the highest priority that set the value
    /// (0 or more) give the largest; 0 when none does. The preferred size is at least the minimum.</summary>
    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis) => Get(rect, e => axis == 0 ? e.minWidth : e.minHeight);
        public static float GetPreferredSize(RectTransform rect, int axis)
            => Math.Max(GetMinSize(rect, axis), Get(rect, e => axis == 0 ? e.preferredWidth : e.preferredHeight));
        public static float GetFlexibleSize(RectTransform rect, int axis) => Get(rect, e => axis == 0 ? e.flexibleWidth : e.flexibleHeight);

        private static float Get(RectTransform rect, Func<ILayoutElement, float> value)
        {
            var set = rect.GetComponents<ILayoutElement>().Where(e => !(e is Behaviour b) || b.isActiveAndEnabled)
                .Select(e => (e.layoutPriority, v: value(e))).Where(p => p.v >= 0).ToList();
            return set.Count == 0 ? 0 : set.Where(p => p.layoutPriority == set.Max(q => q.layoutPriority)).Max(p => p.v);
        }
    }

    /// <summary>Lays out the hierarchy now: layout inputs children first, then the controllers parents first; widths, then heights.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
            if (layoutRoot == null) return;
            Calculate(layoutRoot, e => e.CalculateLayoutInputHorizontal());
            Control(layoutRoot, c => c.SetLayoutHorizontal());
            Calculate(layoutRoot, e => e.CalculateLayoutInputVertical());
            Control(layoutRoot, c => c.SetLayoutVertical());
        }

        private static bool Enabled(object o) => !(o is Behaviour b) || b.isActiveAndEnabled;

        private static void Calculate(Transform t, Action<ILayoutElement> calculate)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Transform child in t) Calculate(child, calculate);
            foreach (var e in t.GetComponents<ILayoutElement>().Where(Enabled)) calculate(e);
        }

        private static void Control(Transform t, Action<ILayoutController> control)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (var c in t.GetComponents<ILayoutController>().Where(Enabled)) control(c);
            foreach (Transform child in t) Control(child, control);
        }
    }
}
