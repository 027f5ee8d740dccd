/*
 * Casts a ray from the camera through Input.mousePosition against layerMask, with no distance
 * limit, and returns every T on the colliders it hits. Components are looked up only on each
 * collider's own GameObject, in the hit order RaycastAll returns.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VelroLix {
    public static class PhysicsExtensions {
        public static T[] GetCollisionWithMouse<T>(this Camera camera, int layerMask) where T : Component {
            var mousePosition = Input.mousePosition;
            var ray = camera.ScreenPointToRay(mousePosition);
            var results = Physics.RaycastAll(ray, float.PositiveInfinity, layerMask);

            var comps = results.Aggregate(new List<T>(), (list, hit) => {
                list.AddRange(hit.collider.GetComponents<T>());
                return list;
            }, list => list.ToArray());

            return comps;
        }
    }
}
