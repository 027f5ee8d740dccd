/*
 * Pools location object instances. It hands out a reused instance, or a new copy of the prefab,
 * after running it with the given data, and takes instances back after shutting them down. Each
 * instance moves between the pool and running lists, and only instances in running may be
 * returned.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Locations.Objects.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Objects {
    internal class LocationsObjectsFactory : MonoBehaviour, ILocationsObjectsFactory {
        [SerializeField] private List<AbstractConvergence> convergences;

        [SerializeField] private LocationsObject locationsObjectPrefab;

        [SerializeField] private Transform locationsObjectsContainer;

        /// <summary>
        /// Holds shut-down instances, which are taken from the front.
        /// </summary>
        private List<LocationsObject> pool;
        private List<LocationsObject> running;

        private void Awake() {
            pool = new List<LocationsObject>();
            running = new List<LocationsObject>();

            // LocationsObjects asks for this factory in its Start, which relies on this
            // registration having happened first.
            convergences.ForEach(convergence => convergence.Register(this));
        }

        public ILocationsObject TakeFromFactory(LocationsObjectRunData runData) {
            return TakeFromFactoryInternal(runData);
        }

        internal LocationsObject TakeFromFactoryInternal(LocationsObjectRunData runData) {
            LocationsObject taken;
            if (pool.Count == 0) {
                taken = Instantiate(locationsObjectPrefab, locationsObjectsContainer);
            }
            else {
                taken = pool[0];
                pool.RemoveAt(0);
            }

            taken.Run(runData);
            running.Add(taken);
            return taken;
        }

        public void ReturnToFactory(ILocationsObject locationsObject) {
            // Returning an instance twice, or one made elsewhere, throws because running.Remove
            // fails, and Shutdown runs only after this check.
            if (!(locationsObject is LocationsObject castedForPool) || !running.Remove(castedForPool)) {
                throw new Exception("Supplied ILocationsObject wasn't created by the factory, sorry.");
            }

            castedForPool.Shutdown();
            pool.Add(castedForPool);
        }
    }
}
