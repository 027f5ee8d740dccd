/*
 * Waits until the sibling LocationTimeInfoLoader reports a nonzero data time. It then registers
 * this location's id with the map update service, requests the location's map cell infos and marks
 * itself done. From then on it requests them again each time the hero's current location id
 * changes to this location or to one of the ids listed by the sibling
 * LocationNeighboursPropagator. Deinitialize unregisters the id and drops both subscriptions, so a
 * later Initialize starts the cycle over.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LocationCellInfosRequester : MonoBehaviour, IService, ILocationUtility
	{
		[SerializeField] private CaCommandsDataProviderContainer _caCommandsProvider;
		[SerializeField] private MapUpdateService                _mapUpdateService;
		[SerializeField] private IntReactiveStatefulValue     _heroCurrentLocationId;

		private IDisposable _ct;
		private IDisposable _ct2;


		public LocationUtilityState State { get; private set; }

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			State = LocationUtilityState.WaitingForData;

			var dataTimeHolder = GetComponent<LocationTimeInfoLoader>();
			var idHolder       = GetComponent<LocationController>();
			var neighboursHolder = GetComponent<LocationNeighboursPropagator>();
			// The guard stops a repeated Initialize from adding a second wait while one is
			// pending; the handler disposes and clears _ct itself once a nonzero data time
			// arrives.
			if(_ct == null)
			_ct = dataTimeHolder.DataTime.Where(dataTime => dataTime != 0)
			                    .Subscribe(dataTime =>
			                               {
			                                   _ct?.Dispose();
			                                   _ct = null;
			                                   
			                                   _mapUpdateService.Register(idHolder.Id.Value);

			                                   requestMap();

			                                   State = LocationUtilityState.Done;

			                                   // Skip(1) drops the first value the hero location
			                                   // stream emits, so only later moves trigger a
			                                   // request. The neighbour list is read fresh on each
			                                   // change, and a null list lets only this location's
			                                   // own id through.
			                                   if(_ct2 == null)
			                                   _ct2 = _heroCurrentLocationId.ReactiveValue	.Skip(1).Where(id => id == idHolder.Id.Value || (neighboursHolder.Neighbours != null && neighboursHolder.Neighbours.Contains(id)))											                                                                   .Subscribe(_ => requestMap());

			                                   onFinishCallback?.Invoke();
			                               });
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			LocationController idHolder = GetComponent<LocationController>();
			_mapUpdateService.Unregister(idHolder.Id.Value);
			_ct?.Dispose();
			_ct2?.Dispose();
			State   = LocationUtilityState.Disabled;
			_ct     = null;
			_ct2 = null;
			onFinishCallback?.Invoke();
		}

		/// <summary>
		/// Looks the LocationController up on each call, so the request carries whatever id it
		/// holds at that moment.
		/// </summary>
		void requestMap() => _caCommandsProvider.Interface.RequestMapCellInfosById(GetComponent<LocationController>().Id.Value);
	}
}
