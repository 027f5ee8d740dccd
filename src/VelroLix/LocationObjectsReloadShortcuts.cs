/*
 * Publishes refresh queries for location objects: Reload asks for a partial refresh and ReloadAll
 * for a full one.
 */
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LocationObjectsReloadShortcuts : MonoBehaviour
	{
		[SerializeField] private Location.Objects.LocationObjectsRefreshQueryReactiveStatelessValue _reloads;

		public void Reload() => _reloads.Publish(new Location.Objects.LocationObjectsRefreshQuery(all: false));
		public void ReloadAll() => _reloads.Publish(new Location.Objects.LocationObjectsRefreshQuery(all: true));
	}
}
