/*
 * Relays map update structs from two providers, CeMapUpdates events and LocationIdMaps commands.
 * Every update is republished on _mapUpdates. Only updates for registered locations are stored,
 * applied to the graph's cells and raised through _onMapUpdate, once for each client of each cell
 * info. Ids are registered through Register and Unregister or the two reactive values subscribed
 * in Initialize. Deinitialize disposes the subscriptions and clears the registered ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using VelroLix.XmlModels.Location;
using UniRx;
using UnityEngine;
using UnityEngine.Events;

namespace VelroLix
{
	public class MapUpdateService : MonoBehaviour, ISingleResponsibilityService
	{
		#region Settings
		[SerializeField] public MapUpdateUnityEvent _onMapUpdate = new MapUpdateUnityEvent();
		[SerializeField] private List<MapUpdateStruct> _mapUpdatesList = new List<MapUpdateStruct>();
		[SerializeField] private CeEventsDataProviderContainer _ceEventsProvider;
		[SerializeField] private CaCommandsDataProviderContainer _caCommandsProvider;
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private bool _verbose;
		[SerializeField] private BoolValue _verboseValue;
		[SerializeField] private IntReactiveStatelessValue _registerLocationForMapUpdates;
		[SerializeField] private IntReactiveStatelessValue _unregisterLocationForMapUpdates;
		[SerializeField] private MapUpdateReactiveStatelessValue _mapUpdates;
		#endregion

		/// <summary>
		/// Location ids that receive cell updates, each kept at most once by Register and
		/// Unregister.
		/// </summary>
		private List<int> _updatedLocsFilter = new List<int>();

		private IDisposable _locationIdMapsCT;
		private IDisposable _mapUpdatesCT;
		private IDisposable _registerLocationForMapUpdatesCt;
		private IDisposable _unregisterLocationForMapUpdatesCt;
		

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			_mapUpdatesCT = _ceEventsProvider.Interface.CeMapUpdates.Subscribe(onMapUpdateStructCame);
            _locationIdMapsCT = _caCommandsProvider.Interface.LocationIdMaps.Subscribe(onMapUpdateStructCame);
            _registerLocationForMapUpdatesCt = _registerLocationForMapUpdates.ReactiveValue.Subscribe(Register);
			_unregisterLocationForMapUpdatesCt = _unregisterLocationForMapUpdates.ReactiveValue.Subscribe(Unregister);

            if(_verbose || _verboseValue.Value)
				Debug.LogError("MapUpdateService initialized.");

			if(onFinishCallback != null)
				onFinishCallback();
		}


		public void Register(int locId)
		{
			if(!_updatedLocsFilter.Contains(locId))
				_updatedLocsFilter.Add(locId);
		}

		public void Unregister(int locId)
		{
			if(_updatedLocsFilter.Contains(locId))
				_updatedLocsFilter.Remove(locId);
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			_updatedLocsFilter.Clear();
			_locationIdMapsCT?.Dispose();
			_locationIdMapsCT = null;
			_mapUpdatesCT?.Dispose();
			_mapUpdatesCT = null;
			_registerLocationForMapUpdatesCt?.Dispose();
			_registerLocationForMapUpdatesCt = null;
			_unregisterLocationForMapUpdatesCt?.Dispose();
			_unregisterLocationForMapUpdatesCt = null;

			if(_verbose || _verboseValue.Value)
				Debug.LogError("MapUpdateService deinitialized.");

			if(onFinishCallback != null)
				onFinishCallback();
		}

		public void Responsibility(Action onFinishCallback = null, params object[] arguments)
		{
			if (onFinishCallback != null)
				onFinishCallback();
		}

		private void onMapUpdateStructCame(MapUpdateStruct mapUpdate)
		{
			// Published before the filter, so _mapUpdates subscribers see updates for every
			// location.
			_mapUpdates.Publish(mapUpdate);

			if(!_updatedLocsFilter.Contains(mapUpdate.LocationId))
				return;

			// Stored even if the graph turns out not to contain the location, in which case no
			// cell changes.
			_mapUpdatesList.Add(mapUpdate);

			var locationId = mapUpdate.LocationId;
			var graph = _mapGraph.Value;

			if(!graph.ContainsLocation(mapUpdate.LocationId))
				return;

			for (var i = 0; i < mapUpdate.Infos.Length; i++)
			{
				var info = mapUpdate.Infos[i];

				var cell = graph.GetCellByCellLocalCoordinates(mapUpdate.LocationId, info.Position);
				var pos = info.Position;
				var status = info.Status;
				// Only MapCellStatus.Fight marks a battle; any other status clears the flag, so
				// each update overwrites the previous state.
				switch (status)
				{
					case MapCellStatus.Fight:
						cell.Battle = true;
						break;

					default:
						cell.Battle = false;
						break;
				}

				for (var j = 0; j < info.Clients.Length; j++)
				{
					var cl = info.Clients[j];

					// Reads the UnityEvent's listener list through the non-public field m_Calls to
					// warn when nothing is attached; if no Count property is found, the warning is
					// skipped.
					var calls = typeof(UnityEventBase).GetField("m_Calls", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_onMapUpdate);
					var countProperty = calls.GetType().GetProperty("Count", BindingFlags.Public | BindingFlags.Instance);

					if (countProperty != null)
					{
						var count = (int) countProperty.GetValue(calls);
						if (count == 0)
							Debug.LogWarning("MapUpdate came while no one listens!");
					}

					// One call per client, with the cell's status, that client, the location id
					// and the cell's local position.
					_onMapUpdate.Invoke(status, cl, locationId, pos);
				}
			}
		}
	}
}
