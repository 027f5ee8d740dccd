namespace Prividex.Code.Common.UI.MyUnityUI
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// Base of the project's layout groups: lays out the active child rectangles inside its own
    /// rectangle, within the padding and placed by the child alignment. It is laid out by a layout
    /// rebuild and, while enabled, at the end of every frame.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class MyLayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private readonly List<RectTransform> m_RectChildren = new List<RectTransform>();
        private Vector2 m_TotalMinSize, m_TotalPreferredSize, m_TotalFlexibleSize;

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
        public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }

        protected RectTransform rectTransform => transform as RectTransform;
        /// <summary>The children laid out: active, and not marked to ignore layout.</summary>
        protected List<RectTransform> rectChildren => m_RectChildren;

        public virtual float minWidth => m_TotalMinSize.x;
        public virtual float preferredWidth => m_TotalPreferredSize.x;
        public virtual float flexibleWidth => m_TotalFlexibleSize.x;
        public virtual float minHeight => m_TotalMinSize.y;
        public virtual float preferredHeight => m_TotalPreferredSize.y;
        public virtual float flexibleHeight => m_TotalFlexibleSize.y;
        public virtual int layoutPriority => 0;

        /// <summary>Gathers the children; derived groups then compute their sizes.</summary>
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            foreach (Transform child in transform)
            {
                var element = child.GetComponent<LayoutElement>();
                if (child is RectTransform rect && child.gameObject.activeInHierarchy && !(element != null && element.isActiveAndEnabled && element.ignoreLayout))
                    m_RectChildren.Add(rect);
            }
        }

        public abstract void CalculateLayoutInputVertical();
        public abstract void SetLayoutHorizontal();
        public abstract void SetLayoutVertical();

        private void LateUpdate()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        }

        protected float GetTotalMinSize(int axis) => m_TotalMinSize[axis];
        protected float GetTotalPreferredSize(int axis) => m_TotalPreferredSize[axis];
        protected float GetTotalFlexibleSize(int axis) => m_TotalFlexibleSize[axis];

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        /// <summary>0 for left/top, 0.5 for center, 1 for right/bottom.</summary>
        protected float GetAlignmentOnAxis(int axis)
        {
            return axis == 0 ? (int)childAlignment % 3 * 0.5f : (int)childAlignment / 3 * 0.5f;
        }

        /// <summary>Where content of the given size starts, from the left/top edge, after the padding and alignment.</summary>
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float inner = rectTransform.rect.size[axis] - (axis == 0 ? padding.left + padding.right : padding.top + padding.bottom);
            return (axis == 0 ? padding.left : padding.top) + (inner - requiredSpaceWithoutPadding) * GetAlignmentOnAxis(axis);
        }

        /// <summary>Places the child at this distance from the left/top edge, keeping its size.</summary>
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
        }

        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            rect.SetInsetAndSizeFromParentEdge(axis == 0 ? RectTransform.Edge.Left : RectTransform.Edge.Top, pos, size);
        }
    }
}
