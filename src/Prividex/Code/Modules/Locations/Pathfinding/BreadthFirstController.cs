/*
 * Runs at most one breadth-first grid path search at a time on a background task and hands the
 * path to a callback on the Unity main thread. Each new request cancels the search in progress. A
 * coroutine for each search polls every frame until that search is done, calls the handler only if
 * the search was not cancelled, and then disposes it. The component is registered with
 * LocationsConvergence from Awake until OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Prividex.Code.Modules.Locations.Pathfinding.Abstractions;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Pathfinding
{
    internal class BreadthFirstController : MonoBehaviour, IPathfinding
    {
        private bool working;
        /// <summary>
        /// The search this component currently owns, or null when idle or right after a cancel. A
        /// cancelled search's coroutine keeps running on its own reference until the search
        /// finishes, and then disposes it.
        /// </summary>
        private BreadthFirstPathfinder pathfinder;



        private void Awake()
        {
            LocationsConvergence.Register(this);
        }

        private void OnDestroy()
        {
            LocationsConvergence.Unregister(this);
        }


        public void FindPathFromTo(Vector2Int from, Vector2Int[] to, IPathfinding.PassabilityGetter passabilityGetter, Action<List<Vector2Int>> resultHandler)
        {
            // Cancelling first keeps the previous search's handler from being invoked. Its
            // coroutine still disposes it once its task stops.
            InnerCancel();

            pathfinder = new BreadthFirstPathfinder(from, to, passabilityGetter);
            StartCoroutine(AwaitAndHandleResult(pathfinder, resultHandler));
        }

        public void FindPathFromTo(Vector2Int from, Vector2Int to, IPathfinding.PassabilityGetter passabilityGetter, Action<List<Vector2Int>> resultHandler)
        {
            FindPathFromTo(from, new []{ to }, passabilityGetter, resultHandler);
        }

        private IEnumerator AwaitAndHandleResult(BreadthFirstPathfinder currentPathfinder, Action<List<Vector2Int>> resultHandler)
        {
            // Done is set from a pool thread, so this loop checks it once per frame.
            while (!currentPathfinder.Done)
            {
                yield return null;
            }

            if (!currentPathfinder.IsCancelled)
            {
                resultHandler?.Invoke(currentPathfinder.Result);
            }

            currentPathfinder.Dispose();

            // A newer request may already have replaced the field, and that search must not be
            // cleared here.
            if (this.pathfinder == currentPathfinder)
            {
                this.pathfinder = null;
            }
        }


        public void Cancel()
        {
            InnerCancel();
        }

        private void InnerCancel()
        {
            if (pathfinder != null)
            {
                pathfinder.Cancel();
                pathfinder = null;
            }
        }
    }
}
