/*
 * Steps between neighbouring cells of a hexagon grid in offset coordinates, where the x of a
 * diagonal step depends on whether the target row is odd, and walks the rings of cells around a
 * cell. EnumerateHex builds each ring by chaining the six direction steps from the ring's first
 * cell, so a ring closes only because those six steps lead back to where it began. Row parity uses
 * Mathf.Abs, so negative rows follow the same rule as positive ones.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{
    public static class HexagonExtensions
    {
        public static Vector2Int GoTopRight(this Vector2Int origin)
        {
            var newY = origin.y + 1;
            // Mathf.Abs makes negative odd rows count as odd, since -1 % 2 is -1 in C#; e.g. (0,0)
            // gives (1,1) and (0,1) gives (0,2).
            var newX = Mathf.Abs(newY % 2) == 1 ? origin.x + 1 : origin.x;
            return new Vector2Int(newX, newY);
        }

        /// <summary>
        /// Undoes GoTopRight: (1,1) gives (0,0) and (0,2) gives (0,1).
        /// </summary>
        public static Vector2Int GoBottomLeft(this Vector2Int origin)
        {
            var newY = origin.y - 1;
            var newX = Mathf.Abs(newY % 2) == 1 ? origin.x : origin.x - 1;
            return new Vector2Int(newX, newY);
        }

        public static Vector2Int GoTopLeft(this Vector2Int origin)
        {
            var newY = origin.y + 1;
            var newX = Mathf.Abs(newY % 2) == 1 ? origin.x : origin.x - 1;
            return new Vector2Int(newX, newY);
        }

        public static Vector2Int GoBottomRight(this Vector2Int origin)
        {
            var newY = origin.y - 1;
            var newX = Mathf.Abs(newY % 2) == 1 ? origin.x + 1 : origin.x;
            return new Vector2Int(newX, newY);
        }

        public static Vector2Int GoLeft(this Vector2Int origin) => new Vector2Int(origin.x - 1, origin.y);

        public static Vector2Int GoRight(this Vector2Int origin) => new Vector2Int(origin.x + 1, origin.y);

        /// <summary>
        /// Returns an enumerator, so the caller steps it with MoveNext rather than foreach. It
        /// yields ring 1, then ring 2 and so on, 6 × level cells per ring, and never the origin
        /// itself; a negative depth never ends, and depth 0 yields nothing.
        /// </summary>
        public static IEnumerator<Vector2Int> EnumerateHex(this Vector2Int origin, int depth = -1)
        {
            var level = 1;
            var side = 0;

            // Ring k starts k top-right steps from the origin; from (0,0) ring 1 yields (1,1),
            // (1,0), (1,-1), (0,-1), (-1,0), (0,1) and leaves currentPos back on (1,1).
            var currentPos = origin.GoTopRight();
            while (depth < 0 || level <= depth)
            {
                while (side < 6)
                {
                    int sidesCounter;
                    switch (side)
                    {
                        case 0:
                            // Each side yields before stepping, so the last step of side 5 lands
                            // on the ring's first cell without yielding it twice.
                            for (sidesCounter = 0; sidesCounter < level; sidesCounter++)
                            {
                                yield return currentPos;
                                currentPos = currentPos.GoBottomRight();
                            }

                            break;
                        case 1:
                            for (sidesCounter = 0; sidesCounter < level; sidesCounter++)
                            {
                                yield return currentPos;
                                currentPos = currentPos.GoBottomLeft();
                            }

                            break;
                        case 2:
                            for (sidesCounter = 0; sidesCounter < level; sidesCounter++)
                            {
                                yield return currentPos;
                                currentPos = currentPos.GoLeft();
                            }

                            break;
                        case 3:
                            for (sidesCounter = 0; sidesCounter < level; sidesCounter++)
                            {
                                yield return currentPos;
                                currentPos = currentPos.GoTopLeft();
                            }

                            break;
                        case 4:
                            for (sidesCounter = 0; sidesCounter < level; sidesCounter++)
                            {
                                yield return currentPos;
                                currentPos = currentPos.GoTopRight();
                            }

                            break;
                        case 5:
                            for (sidesCounter = 0; sidesCounter < level; sidesCounter++)
                            {
                                yield return currentPos;
                                currentPos = currentPos.GoRight();
                            }

                            break;
                    }

                    side++;
                }

                side = 0;
                level++;
                // Moves from this ring's first cell to the next ring's first cell.
                currentPos = currentPos.GoTopRight();
            }
        }
    }
}
