/*
 * Pools LocationsBackground objects: taking one reuses the first pooled instance or creates a new
 * one, runs it with the given data and tracks it as running; returning it shuts it down and pools
 * it again.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Modules.Locations.Backgrounds.Abstractions;
using Prividex.Code.Modules.Locations.LocationsConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Backgrounds {
	internal class LocationsBackgroundsFactory : MonoBehaviour, ILocationsBackgroundsFactory {
		private List<LocationsBackground> pool;
		private List<LocationsBackground> running;

		void Awake() {
			pool = new List<LocationsBackground>();
			running = new List<LocationsBackground>();

			LocationsConvergence.Register(this);
		}

		void OnDestroy() {
			LocationsConvergence.Unregister(this);
		}

		internal LocationsBackground TakeFromFactoryInternal(LocationsBackgroundRunData runData) {
			LocationsBackground locationsBackground;
			if (pool.Count == 0) {
				locationsBackground = new LocationsBackground();
			} else {
				// Removing index 0 shifts the rest of the list; the pool is reused front-first.
				locationsBackground = pool[0];
				pool.RemoveAt(0);
			}
			locationsBackground.Run(runData);
			running.Add(locationsBackground);
			return locationsBackground;
		}

		public ILocationsBackground TakeFromFactory(LocationsBackgroundRunData runData) {
			return TakeFromFactoryInternal(runData);
		}

		/// <summary>
		/// Throws for a background of another type or one not currently running, so returning the
		/// same instance twice fails on the second call.
		/// </summary>
		public void ReturnToFactory(ILocationsBackground background) {
			if (!(background is LocationsBackground locationsBackground) ||
			    !running.Remove(locationsBackground)) {
				throw new Exception("Supplied ILocationsBackground wasn't created by the factory, sorry.");
			}
			locationsBackground.Shutdown();
			pool.Add(locationsBackground);
		}
	}
}
