/*
 * Searches a grid breadth-first from a start cell toward the nearest of several target cells, on a
 * thread-pool task started by the constructor. Neighbours come from
 * LocationsUtils.GetCellNeighbours and are kept only if the passability delegate accepts them.
 * Each cell reached records its parent and its depth. The search stops at the first target
 * entered, at an iteration limit, when the frontier runs out, or when cancelled. On the limit or
 * an empty frontier, the path leads instead to the explored cell closest to any target. Callers
 * poll Done, then read Result, and must call Dispose only after Done is true.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prividex.Code.Modules.Locations.Commons;
using Prividex.Code.Modules.Locations.Pathfinding.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Pathfinding
{
    internal class BreadthFirstPathfinder
    {
        internal bool Done { get; private set; }
        internal bool IsCancelled { get; private set; }
        internal List<Vector2Int> Result { get; private set; }

        private Task task;
        private CancellationTokenSource cancellationSource;

        private Queue<Vector2Int> nodesForProcessing;
        /// <summary>
        /// Maps each reached cell to the cell it was reached from. MakeResult walks this map back
        /// to the start.
        /// </summary>
        private Dictionary<Vector2Int, Vector2Int> nodeToParent;
        /// <summary>
        /// Number of steps from the start to each cell. The start cell is seeded with 0.
        /// </summary>
        private Dictionary<Vector2Int, int> nodeToParentsCount;

        /// <summary>
        /// Cells already queued, plus the start. A target that is entered is never added, because
        /// the search returns at once.
        /// </summary>
        private HashSet<Vector2Int> exploredNodes;

        private IPathfinding.PassabilityGetter passabilityGetter;

        /// <summary>
        /// Counts dequeued cells, not neighbour checks.
        /// </summary>
        private int iterationsLimit;
        private const int IterationsLimitFull = 1000;
        private const int IterationsLimitShort = 200;


        internal BreadthFirstPathfinder(Vector2Int from, Vector2Int[] to, IPathfinding.PassabilityGetter passabilityGetter)
        {
            Go(from, to, passabilityGetter);
        }

        internal BreadthFirstPathfinder(Vector2Int from, Vector2Int to, IPathfinding.PassabilityGetter passabilityGetter)
        {
            Go(from, new [] { to }, passabilityGetter);
        }


        private void Go(Vector2Int from, Vector2Int[] to, IPathfinding.PassabilityGetter passabilityGetter)
        {
            this.nodesForProcessing = new Queue<Vector2Int>();
            this.nodeToParent = new Dictionary<Vector2Int, Vector2Int>();
            this.nodeToParentsCount = new Dictionary<Vector2Int, int> { { from, 0 } };
            this.exploredNodes = new HashSet<Vector2Int>();
            this.cancellationSource = new CancellationTokenSource();
            this.passabilityGetter = passabilityGetter;

            var cancellationToken = this.cancellationSource.Token;

            // A lone impassable target can never be entered, so the search gets only 200 dequeued
            // cells before it falls back to the closest cell. More than one target, or a passable
            // one, gets 1000. This single delegate call runs on the constructing thread. Every
            // other call runs on the pool thread.
            this.iterationsLimit = to.Length > 1 ? IterationsLimitFull
                : passabilityGetter(to[0]) ? IterationsLimitFull
                : IterationsLimitShort;

            this.task = Task.Run(() => Resolve(from, to, cancellationToken));
        }

        private void Resolve(Vector2Int from, Vector2Int[] to, CancellationToken cancellationToken)
        {
            // When the start is already a target, Result is an empty list, without even the start
            // cell.
            if (Array.IndexOf(to, from) != -1)
            {
                Result = new List<Vector2Int>();
                Done = true;
                return;
            }

            nodesForProcessing.Enqueue(from);
            exploredNodes.Add(from);

            var iterationsCount = 0;
            while (nodesForProcessing.Count > 0)
            {
                // Cancellation is checked once for each dequeued cell.
                if (cancellationToken.IsCancellationRequested)
                {
                    IsCancelled = true;
                    Done = true;
                    return;
                }

                var parent = nodesForProcessing.Dequeue();
                var parentNeighbours = LocationsUtils.GetCellNeighbours(parent);

                foreach (var candidate in parentNeighbours)
                {
                    if (exploredNodes.Contains(candidate))
                    {
                        continue;
                    }

                    if (!passabilityGetter(candidate))
                    {
                        continue;
                    }

                    // Parent and depth are stored before the target check, so MakeResult can walk
                    // back from a target even though it is never marked explored.
                    nodeToParent[candidate] = parent;
                    nodeToParentsCount[candidate] = nodeToParentsCount[parent] + 1;

                    if (Array.IndexOf(to, candidate) != -1)
                    {
                        Result = MakeResult(candidate);
                        Done = true;
                        return;
                    }

                    exploredNodes.Add(candidate);
                    nodesForProcessing.Enqueue(candidate);
                }

                iterationsCount++;
                // For example, with a limit of 200, the search stops right after the 200th cell is
                // expanded and returns a partial path.
                if (iterationsCount >= iterationsLimit)
                {
                    Result = MakeResult(GetClosestFoundNode(from, to));
                    Done = true;
                    return;
                }
            }

            // Every reachable cell was expanded without entering a target.
            Result = MakeResult(GetClosestFoundNode(from, to));
            Done = true;
        }


        /// <summary>
        /// Picks the explored cell with the smallest straight-line distance to any target. On an
        /// equal distance, the shallower cell wins. For example, two cells both 2.0 from a target
        /// at depths 3 and 5 give the depth-3 cell. Because Resolve always adds the start to
        /// exploredNodes, the start is the fallback.
        /// </summary>
        private Vector2Int GetClosestFoundNode(Vector2Int from, Vector2Int[] to)
        {
            var closestNode = from;
            var closestNodeDistanceToTarget = float.MaxValue;
            var closestNodeDepth = int.MaxValue;

            if (exploredNodes.Count <= 0)
            {
                return closestNode;
            }

            foreach (var exploredNode in exploredNodes)
            {
                foreach (var target in to)
                {
                    var distanceToTarget = Vector2Int.Distance(exploredNode, target);

                    // Strictly farther cells are skipped. Equal distances go on to the depth
                    // tie-break.
                    if (distanceToTarget > closestNodeDistanceToTarget)
                    {
                        continue;
                    }

                    var exploredNodeDepth = nodeToParentsCount[exploredNode];

                    if (distanceToTarget < closestNodeDistanceToTarget)
                    {
                        closestNode = exploredNode;
                        closestNodeDistanceToTarget = distanceToTarget;
                        closestNodeDepth = exploredNodeDepth;
                        continue;
                    }

                    if (exploredNodeDepth < closestNodeDepth)
                    {
                        closestNode = exploredNode;
                        closestNodeDepth = exploredNodeDepth;
                    }
                }
            }

            return closestNode;
        }

        private List<Vector2Int> MakeResult(Vector2Int lastNode)
        {
            // The path is built backwards from lastNode. The start has no parent entry, so the
            // walk ends there. For example, start A, then B, then target C gives [C,B,A], which is
            // reversed to [A,B,C].
            var result = new List<Vector2Int> { lastNode };

            var cell = lastNode;
            var counter = 0;

            while (nodeToParent.TryGetValue(cell, out var parent))
            {
                result.Add(parent);
                cell = parent;

                counter++;
                // The walk is capped at 500 parent steps. Past that it logs an error and returns
                // the partial chain.
                if (counter > 500)
                {
                    Debug.LogError("Something's wrong...");
                    break;
                }
            }

            result.Reverse();

            return result;
        }


        internal void Cancel()
        {
            // IsCancelled is set at once, so the controller skips the handler even if the task
            // goes on to produce a result.
            IsCancelled = true;
            cancellationSource?.Cancel();
        }

        internal void Dispose()
        {
            // Disposing before Done logs an error and throws.
            if (!Done)
            {
                var errorMessage = "BreadthFirstPathfinder is still working, sorry. Wait until 'Done' is true before disposing.";
                Debug.LogError(errorMessage);
                throw new Exception(errorMessage);
            }

            this.cancellationSource.Dispose();
            this.cancellationSource = null;

            if (this.task != null)
            {
                // Resolve sets Done before it returns, so the task may not report completion yet.
                // Waiting lets it finish before it is disposed.
                if (!this.task.IsCompleted)
                {
                    this.task.Wait();
                }

                this.task.Dispose();
            }
            this.task = null;

            // Only this reference is cleared. A handler that already received the list keeps it.
            Result = null;
        }
    }
}
