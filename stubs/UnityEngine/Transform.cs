// Stand-in for UnityEngine.Transform and RectTransform: parent and children, sibling order, Find by path, and the values set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] private Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;
        /// <summary>
        /// Nothing here sets it to true when the transform changes; Unity sets it whenever
        /// position, rotation or scale changes.
        /// </summary>
        public bool hasChanged { get; set; }

        public Transform parent { get => parentTransform; set => SetParent(value); }
        public Transform root { get { var t = this; while (t.parentTransform != null) t = t.parentTransform; return t; } }
        public int childCount => children.Count;

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }
        public Matrix4x4 worldToLocalMatrix
        {
            get { var o = InverseTransformPoint(Vector3.zero); return Matrix4x4.FromAffine(o, InverseTransformPoint(Vector3.right) - o, InverseTransformPoint(Vector3.up) - o, InverseTransformPoint(Vector3.forward) - o); }
        }
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => rotation * Vector3.Scale(lossyScale, v);
        public void Translate(Vector3 translation) => Translate(translation, Space.Self);
        public void Translate(Vector3 translation, Space relativeTo) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }
        /// <summary>
        /// Both LookAt overloads do nothing in this stub; Unity rotates the transform so its
        /// forward axis points at the target.
        /// </summary>
        public void LookAt(Vector3 worldPosition) { }
        public void LookAt(Transform target) { }

        public void SetParent(Transform newParent) => SetParent(newParent, true);
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == parentTransform) return;
            var before = Engine.Lifecycle.ActiveStates(gameObject);
            Vector3 worldPosition = position; Quaternion worldRotation = rotation; Vector3 worldScale = lossyScale;
            if (parentTransform != null) parentTransform.children.Remove(this);
            else gameObject.sceneData?.roots.Remove(gameObject);
            parentTransform = newParent;
            if (newParent != null) newParent.children.Add(this);
            else
            {
                gameObject.sceneData = gameObject.sceneData ?? Engine.SceneData.ForNewObjects;
                gameObject.sceneData?.roots.Add(gameObject);
            }
            if (worldPositionStays)
            {
                position = worldPosition; rotation = worldRotation;
                var ps = newParent == null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(ps.x == 0 ? 0 : worldScale.x / ps.x, ps.y == 0 ? 0 : worldScale.y / ps.y, ps.z == 0 ? 0 : worldScale.z / ps.z);
            }
            Engine.Lifecycle.ApplyActivation(before);
        }

        public Transform GetChild(int index) => children[index];
        public int GetSiblingIndex() => parentTransform != null ? parentTransform.children.IndexOf(this) : gameObject.sceneData?.roots.IndexOf(gameObject) ?? 0;
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place in this stub; Unity also reorders root objects among
            // the scene's roots.
            if (parentTransform == null) return;
            var list = parentTransform.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public bool IsChildOf(Transform other) { for (var t = this; t != null; t = t.parentTransform) if (t == other) return true; return false; }
        public void DetachChildren() { foreach (var c in children.ToList()) c.SetParent(null); }

        /// <summary>Finds a child by name, or by a path of names such as "Panel/Button".</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                t = t.children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        internal void CopyHierarchyFrom(Transform other)
        {
            parentTransform = other.parentTransform;
            if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(other)] = this;
            foreach (var child in other.children) child.parentTransform = this;
            children.AddRange(other.children);
            foreach (var child in children) child.parentTransform = this;
            other.children.Clear();
            CopyValuesFrom(other);
        }

        internal virtual void CopyValuesFrom(Transform other)
        {
            localPosition = other.localPosition; localRotation = other.localRotation; localScale = other.localScale;
        }

        internal override void DestroyNow() => Engine.Lifecycle.DestroyGameObject(gameObject);
    }

    public class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        /// <summary>
        /// Taken as localPosition itself in this stub; in Unity it is the pivot's offset from the
        /// anchors' reference point in the parent, which matches localPosition only for some anchor
        /// and pivot setups.
        /// </summary>
        public Vector2 anchoredPosition { get => localPosition; set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set { var d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set { var d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
        }

        /// <summary>The rectangle in local space: the parent's size between the anchors plus sizeDelta, placed by the pivot.</summary>
        public Rect rect
        {
            get
            {
                var parentSize = parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
                var size = Vector2.Scale(parentSize, anchorMax - anchorMin) + sizeDelta;
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = parent is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
            var s = sizeDelta;
            s[(int)axis] = size - parentSize[(int)axis] * (anchorMax[(int)axis] - anchorMin[(int)axis]);
            sizeDelta = s;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            var axis = edge == Edge.Top || edge == Edge.Bottom ? 1 : 0;
            var end = edge == Edge.Top || edge == Edge.Right;
            var min = anchorMin; var max = anchorMax; var s = sizeDelta; var pos = anchoredPosition;
            min[axis] = max[axis] = end ? 1 : 0;
            s[axis] = size;
            pos[axis] = end ? -inset - size * (1 - pivot[axis]) : inset + size * pivot[axis];
            anchorMin = min; anchorMax = max; sizeDelta = s; anchoredPosition = pos;
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin);
        }

        public void ForceUpdateRectTransforms() { }

        internal override void CopyValuesFrom(Transform other)
        {
            base.CopyValuesFrom(other);
            if (other is RectTransform r) { anchorMin = r.anchorMin; anchorMax = r.anchorMax; pivot = r.pivot; sizeDelta = r.sizeDelta; }
        }
    }
}
