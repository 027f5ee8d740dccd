/*
 * Arranges a layout group's children in a single row or column. CalcAlongAxis reports the group's
 * own minimum, preferred and flexible sizes on one axis from its children. SetChildrenAlongAxis
 * then sizes and places each child on that axis within the group's current rect. Both methods
 * measure children through GetChildSizes and Scale, so the control, force-expand and scale flags
 * affect measurement and placement alike. The isVertical argument picks which axis runs along the
 * row; the other axis is across it.
 */
namespace Prividex.Code.Common.UI.MyUnityUI
{
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Lays the children one after another along one axis, with the spacing between them, and
    /// each across the other axis. A controlled size comes from the child's layout sizes, else the
    /// child keeps its own; force expand shares the free space among the children.
    /// </summary>
    public abstract class MyHorizontalOrVerticalLayoutGroup : MyLayoutGroup
    {
        [SerializeField] protected float m_Spacing;
        [SerializeField] protected bool m_ChildForceExpandWidth = true;
        [SerializeField] protected bool m_ChildForceExpandHeight = true;
        [SerializeField] protected bool m_ChildControlWidth = true;
        [SerializeField] protected bool m_ChildControlHeight = true;
        [SerializeField] protected bool m_ChildScaleWidth;
        [SerializeField] protected bool m_ChildScaleHeight;

        /// <summary>
        /// The setters only store the value; it takes effect the next time CalcAlongAxis or
        /// SetChildrenAlongAxis runs.
        /// </summary>
        public float spacing { get => m_Spacing; set => m_Spacing = value; }
        public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
        public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
        public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
        public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }
        public bool childScaleWidth { get => m_ChildScaleWidth; set => m_ChildScaleWidth = value; }
        public bool childScaleHeight { get => m_ChildScaleHeight; set => m_ChildScaleHeight = value; }

        private float Padding(int axis) => axis == 0 ? padding.left + padding.right : padding.top + padding.bottom;
        /// <summary>
        /// The child's localScale counts on an axis only when that axis's scale flag is on;
        /// otherwise the factor is 1.
        /// </summary>
        private float Scale(RectTransform child, int axis) => (axis == 0 ? childScaleWidth : childScaleHeight) ? child.localScale[axis] : 1;

        private void GetChildSizes(RectTransform child, int axis, out float min, out float preferred, out float flexible)
        {
            if (axis == 0 ? childControlWidth : childControlHeight)
            {
                min = LayoutUtility.GetMinSize(child, axis);
                preferred = LayoutUtility.GetPreferredSize(child, axis);
                flexible = LayoutUtility.GetFlexibleSize(child, axis);
            }
            else
            {
                // An uncontrolled child reports its current size as both minimum and preferred,
                // and asks for no extra space by itself.
                min = preferred = child.sizeDelta[axis];
                flexible = 0;
            }
            // Force expand raises every child's flexibility to at least 1, so free space is shared
            // even among children with no flexible size: 0 becomes 1, while 3 stays 3.
            if (axis == 0 ? childForceExpandWidth : childForceExpandHeight) flexible = Mathf.Max(flexible, 1);
        }

        /// <summary>The group's own sizes on the axis: the children's sum (with spacing) along the
        /// group's direction, the largest child across it; padding included.</summary>
        protected void CalcAlongAxis(int axis, bool isVertical)
        {
            // True when the axis runs along the group's direction: axis 0 in a horizontal group,
            // axis 1 in a vertical one.
            bool along = (axis == 1) == isVertical;
            float totalMin = 0, totalPreferred = 0, totalFlexible = 0;
            foreach (var child in rectChildren)
            {
                GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float scale = Scale(child, axis);
                if (along)
                {
                    totalMin += min * scale;
                    totalPreferred += preferred * scale;
                    totalFlexible += flexible;
                }
                else
                {
                    totalMin = Mathf.Max(totalMin, min * scale);
                    totalPreferred = Mathf.Max(totalPreferred, preferred * scale);
                    totalFlexible = Mathf.Max(totalFlexible, flexible);
                }
            }
            if (along && rectChildren.Count > 0)
            {
                // Spacing goes only between children, so three children with spacing 10 add 20; an
                // empty group adds none.
                totalMin += spacing * (rectChildren.Count - 1);
                totalPreferred += spacing * (rectChildren.Count - 1);
            }
            // Preferred is raised to at least the minimum, so the group never asks for less than
            // its minimum.
            SetLayoutInputForAxis(totalMin + Padding(axis), Mathf.Max(totalMin, totalPreferred) + Padding(axis), totalFlexible, axis);
        }

        /// <summary>Sizes and places the children on the axis.</summary>
        protected void SetChildrenAlongAxis(int axis, bool isVertical)
        {
            float size = rectTransform.rect.size[axis];
            float inner = size - Padding(axis);
            bool control = axis == 0 ? childControlWidth : childControlHeight;
            if ((axis == 1) != isVertical)
            {
                // Across: each child in the inner space, placed by the alignment.
                foreach (var child in rectChildren)
                {
                    GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                    float scale = Scale(child, axis);
                    // Across the row, a child takes the inner space clamped between its minimum
                    // and its preferred size, or the whole size when it is flexible. For example,
                    // inner 80, min 20 and preferred 50 give 50, or 80 when flexible.
                    float cell = Mathf.Clamp(inner, min, flexible > 0 ? size : preferred);
                    float start = GetStartOffset(axis, cell * scale);
                    // When sizes are not controlled, the child keeps its own size and is only
                    // moved, shifted by the alignment within its cell.
                    if (control) SetChildAlongAxis(child, axis, start, cell);
                    else SetChildAlongAxis(child, axis, start + (cell - child.sizeDelta[axis]) * GetAlignmentOnAxis(axis));
                }
                return;
            }

            // Along: from the minimum sizes toward the preferred ones as the space allows, then
            // the rest shared by flexibility; without flexibility the row is placed by the alignment.
            float totalMin = GetTotalMinSize(axis), totalPreferred = GetTotalPreferredSize(axis), totalFlexible = GetTotalFlexibleSize(axis);
            // How far sizes move from minimum toward preferred. For example, size 150, total
            // minimum 100 and total preferred 200 give 0.5, so a child with min 40 and preferred
            // 90 gets 65. Equal totals give 0.
            float towardPreferred = totalPreferred > totalMin ? Mathf.Clamp01((size - totalMin) / (totalPreferred - totalMin)) : 0;
            // Space beyond the preferred total is split per unit of flexibility; 100 over a total
            // flexibility of 2 gives each flexible-1 child 50 more.
            float perFlexible = size > totalPreferred && totalFlexible > 0 ? (size - totalPreferred) / totalFlexible : 0;
            // With flexibility, or with no spare space, the row starts at the leading padding;
            // otherwise the whole row is placed by the alignment.
            float pos = totalFlexible > 0 || size <= totalPreferred ? (axis == 0 ? padding.left : padding.top) : GetStartOffset(axis, totalPreferred - Padding(axis));
            foreach (var child in rectChildren)
            {
                GetChildSizes(child, axis, out float min, out float preferred, out float flexible);
                float scale = Scale(child, axis);
                float cell = Mathf.Lerp(min, preferred, towardPreferred) + flexible * perFlexible;
                if (control) SetChildAlongAxis(child, axis, pos, cell);
                else SetChildAlongAxis(child, axis, pos + (cell - child.sizeDelta[axis]) * GetAlignmentOnAxis(axis));
                // The next child starts after this child's scaled size plus the spacing.
                pos += cell * scale + spacing;
            }
        }
    }
}
