/*
 * Keeps a location, a fresh movement solver and an empty list of running actors, and hands cell
 * info arrays straight to the location.
 */
using UnityEngine;
using FlashSubstitutes;
using FlashSubstitutes.flash.events;
using locations = VelroLix.FlashRewrittenClassStructure.locations;

namespace VelroLix.FlashRewrittenClassStructure.actors
{
    public class ActorsMovementLauncher
    {
        private locations.Location _location;
        private ActorsMovementSolver _solverLocations;

        private FlashVector<Actor> _actorsOnRun;

        public ActorsMovementLauncher(locations.Location location)
        {
            _location = location;
            _solverLocations = new ActorsMovementSolver();
            _actorsOnRun = new FlashVector<Actor>();
        }

        #region public control interface

        /// <summary>
        /// Passes the infos array to the location unchanged; the solver and the running-actor list
        /// are not touched here.
        /// </summary>
        public void BeginPicking(FlashArray infos)
        {
            _location.setMapCellInfos(infos);
        }

        #endregion
    }
}
