/*
 * Finds which locations objects lie under a 2D world point and picks the one drawn on top. Each
 * object must first pass a caller predicate and then an axis-aligned renderer-bounds test. In
 * Geometry mode the point is also converted into the renderer's local space and checked against
 * every mesh triangle. To pick the top object, the hits are sorted by depth and the first is
 * returned. The class keeps no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Objects.Abstractions
{
    public static class LocationsObjectUnderWorldPointStaticResolver
    {
        /// <summary>
        /// AABB accepts any point inside the renderer bounds; Geometry also requires the point to
        /// fall inside a mesh triangle, so points in the box but outside the shape miss.
        /// </summary>
        public enum ResolverModes
        {
            Geometry,
            AABB
        }

        /// <summary>
        /// Uses the 2D cross product of each edge with the vector to the point. For the triangle
        /// (0,0),(1,0),(0,1) and the point (0.2,0.2), c1=0.2, c2=0.6 and c3=0.2, all positive, so
        /// the point is inside.
        /// </summary>
        private static bool IsPointInTriangle(Vector2 localPoint, Vector2 vertex1, Vector2 vertex2, Vector2 vertex3)
        {
            var ab = vertex2 - vertex1;
            var ap = localPoint - vertex1;
            var c1 = ab.x * ap.y - ab.y * ap.x;

            var bc = vertex3 - vertex2;
            var bp = localPoint - vertex2;
            var c2 = bc.x * bp.y - bc.y * bp.x;

            var ca = vertex1 - vertex3;
            var cp = localPoint - vertex3;
            var c3 = ca.x * cp.y - ca.y * cp.x;
            
            // Accepting all-nonnegative or all-nonpositive makes the test work for either winding;
            // a zero counts as inside, so points on an edge hit.
            return c1 >= 0 && c2 >= 0 && c3 >= 0 || c1 <= 0 && c2 <= 0 && c3 <= 0;
        }

        public static ILocationsObject GetTopLocationsObjectUnderWorldPoint2D(IEnumerable<ILocationsObject> locationsObjects, Vector2 worldPoint2D, ResolverModes mode)
        {
            // Passes a predicate that accepts every object.
            return GetTopLocationsObjectUnderWorldPoint2D(locationsObjects, worldPoint2D, _ => true, mode);
        }
        
        public static ILocationsObject GetTopLocationsObjectUnderWorldPoint2D(IEnumerable<ILocationsObject> locationsObjects, Vector2 worldPoint2D, Predicate<ILocationsObject> predicate, ResolverModes mode)
        {
            var locationsObjectsUnderWorldPoint = GetLocationsObjectsUnderWorldPoint2D(locationsObjects, worldPoint2D, predicate, mode);
            // After sorting, the topmost hit is first; FirstOrDefault returns null when nothing
            // was hit. List.Sort is unstable, so the winner among exact ties is unspecified.
            locationsObjectsUnderWorldPoint.Sort(CompareObjectsDepth);

            return locationsObjectsUnderWorldPoint.FirstOrDefault();
        }
        
        public static List<ILocationsObject> GetLocationsObjectsUnderWorldPoint2D(IEnumerable<ILocationsObject> locationsObjects, Vector2 worldPoint2D, Predicate<ILocationsObject> predicate, ResolverModes mode)
        {
            var result = new List<ILocationsObject>();

            foreach (var locationsObject in locationsObjects)
            {
                // Filtering runs before any geometry, so rejected objects cost no bounds or
                // triangle work; the result keeps enumeration order and is empty when nothing
                // matches.
                if (!predicate(locationsObject))
                    continue;

                if (IsLocationsObjectUnderWorldPoint(locationsObject, worldPoint2D, mode))
                    result.Add(locationsObject);
            }
            
            return result;
        }

        public static bool IsLocationsObjectUnderWorldPoint(ILocationsObject locationsObject, Vector2 worldPoint2D, ResolverModes mode)
        {
            var bounds = locationsObject.RendererBounds;
            // Borrows the bounds' own center z so that only x and y decide containment.
            if (bounds.Contains(new Vector3(worldPoint2D.x, worldPoint2D.y, bounds.center.z)))
            {
                if (mode == ResolverModes.AABB)
                    return true;
                
                var localPoint = locationsObject.RendererWorldToLocalPoint(worldPoint2D);
                // The point's y is negated before it is compared with RendererVertices, so the
                // vertex data is treated as having the opposite y direction to
                // RendererWorldToLocalPoint's result.
                localPoint.y *= -1;
                    
                var triangles = locationsObject.RendererTriangles;
                // With null triangles, Geometry mode reports no hit even inside the bounds.
                if (triangles != null)
                {
                    var vertices = locationsObject.RendererVertices;
                    for (var t = 0; t < triangles.Length; t += 3)
                    {
                        var index1 = triangles[t];
                        var index2 = triangles[t + 1];
                        var index3 = triangles[t + 2];
                        if (IsPointInTriangle(localPoint, vertices[index1], vertices[index2], vertices[index3]))
                            return true;
                    }
                }
                    
            }

            return false;
        }
        
        /// <summary>
        /// A negative result puts oneObject first, meaning on top. Example: both layers 2 and
        /// orders 5 versus 3 gives -1; equal layers and orders with z 1 versus 4 also gives -1, so
        /// the smaller z wins.
        /// </summary>
        private static int CompareObjectsDepth(ILocationsObject oneObject, ILocationsObject anotherObject)
        {
            if (oneObject.SortingLayerValue > anotherObject.SortingLayerValue)
                return -1;

            if (oneObject.SortingLayerValue < anotherObject.SortingLayerValue)
                return 1;

            if (oneObject.SortingOrder > anotherObject.SortingOrder)
                return -1;

            if (oneObject.SortingOrder < anotherObject.SortingOrder)
                return 1;

            if (oneObject.transform.position.z < anotherObject.transform.position.z)
                return -1;

            if (oneObject.transform.position.z > anotherObject.transform.position.z)
                return 1;

            return 0;
        }
    }
}
