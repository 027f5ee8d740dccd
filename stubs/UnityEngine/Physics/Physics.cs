// Stand-in for UnityEngine's 3D physics queries: rays, planes, colliders; RaycastAll tests a ray against the
// world-space boxes of the active BoxColliders (rotation ignored; BoxCollider is the shape a start can add). No simulation.
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 dir;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get => dir; set => dir = value.normalized; }
        public Vector3 GetPoint(float distance) => origin + dir * distance;
    }

    public struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
        public Vector3 normal { get; set; }
        public float distance { get; set; }

        public bool Raycast(Ray ray, out float enter)
        {
            var along = Vector3.Dot(ray.direction, normal);
            var from = -Vector3.Dot(ray.origin, normal) - distance;
            if (Mathf.Approximately(along, 0f)) { enter = 0f; return false; }
            enter = from / along;
            return enter > 0f;
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public float distance { get; set; }
        public Transform transform => collider?.transform;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var s = Vector3.Scale(size, transform.lossyScale);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;

        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            return Object.FindObjectsOfType<BoxCollider>()
                .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0)
                .Select(c => (c, d: Enter(c.bounds, ray)))
                .Where(h => h.d >= 0 && h.d <= maxDistance)
                .Select(h => new RaycastHit { collider = h.c, distance = h.d, point = ray.GetPoint(h.d) })
                .ToArray();
        }

        /// <summary>The distance along the ray where it enters the box (slab test), or -1 when it misses.</summary>
        private static float Enter(Bounds b, Ray ray)
        {
            float near = 0f, far = float.PositiveInfinity;
            for (var axis = 0; axis < 3; axis++)
            {
                float o = ray.origin[axis], d = ray.direction[axis], min = b.min[axis], max = b.max[axis];
                if (Math.Abs(d) < 1e-8f) { if (o < min || o > max) return -1f; continue; }
                float t1 = (min - o) / d, t2 = (max - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return -1f;
            }
            // A ray that starts inside a box gets a hit at distance 0 here, because near stays 0
            // when the origin lies within every slab; Unity's raycasts do not detect a collider
            // that contains the ray's origin.
            return near;
        }
    }
}
