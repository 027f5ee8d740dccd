/*
 * Waits for map data from the LocationDataMapLoader on the same object and registers it as
 * location cells, moving State from WaitingForData toward Done. Only non-null updates reach
 * registerCells, and the finish callback runs after it. Deinitialize ends the subscription and
 * sets State to Disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	/// <summary>
	/// Any non-empty transitions or surfaces list makes registerCells throw
	/// NotImplementedException. State reaches Done only when both lists are empty.
	/// </summary>
	public class LocationCellsRegister : MonoBehaviour, IService, ILocationUtility
	{
		[SerializeField] private NewLocationGraphValue _mapGraph;

		private IDisposable _ct;

		public LocationUtilityState State { get; private set; }

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			State = LocationUtilityState.WaitingForData;

			// Each later non-null update runs registration again. The subscription is held in _ct
			// so that Deinitialize can end it.
			_ct = GetComponent<LocationDataMapLoader>()
			    .OnDataUpdate.Where(l => l != null)
			    .Subscribe(source =>
			               {
				               registerCells(source.Transitions, source.Surface, source.Behaviour);
				               // This is reached only when registerCells returns without throwing.
				               onFinishCallback?.Invoke();
			               });
		}

		private void registerCells(List<MapTransitionsStruct> transitions,
		                           List<CellSurfaceType>      surfaces,
		                           List<CellRaceType>         races)
		{
			var                   idHolder = GetComponent<LocationController>();
			int                       id = idHolder.Id.Value;
			NewLocationGraph graph      = _mapGraph.Value;

			for (int i = 0; i < transitions.Count; i++)
			{
				var transition = transitions[i];
				var coords = new Vector2Int((int)transition.X, (int)transition.Y);

				throw new NotImplementedException("Это теперь не нужно, все зарегистрировано");
			}

			for (int i = 0; i < surfaces.Count; i++)
			{
				// Cells are in row-major order, 13 per row. Example: index 27 gives x 1, y 2. The
				// integer division already floors the value.
				var y = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
				var x = i % GlobalMapSettings.HexagonsPerLocationX;

				var surface = surfaces[i];
				
				throw new NotImplementedException("Это теперь не нужно, все зарегистрировано");
			}
			
			// Done is set only here, so State stays WaitingForData whenever either loop throws.
			State   = LocationUtilityState.Done;
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			// Disposing first stops a late data update from running registration after State
			// becomes Disabled.
			_ct?.Dispose();
			State   = LocationUtilityState.Disabled;
			_ct     = null;
			onFinishCallback?.Invoke();
		}
	}
}
