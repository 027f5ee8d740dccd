/*
 * Takes the eight-slot neighbour id list from the sibling LocationDataMapLoader's updates and
 * registers each nonzero neighbour in the shared location graph, at the grid cell around this
 * location's coordinates. Two polling observers rerun registration whenever the list reference or
 * the PropagateNeighbours flag changes. With the flag off, the graph instead unregisters every
 * location except this one's cell. Deinitialize disposes all three subscriptions and restores the
 * flag to true and the list to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class LocationNeighboursPropagator : MonoBehaviour, IService, ILocationUtility
	{
		[SerializeField] private NewLocationGraphValue _mapGraph;

		public bool PropagateNeighbours = true;
		
		private IDisposable _ct;
		private IDisposable _ct1;
		private IDisposable _ct2;
		
		private List<int> _neighbours;

		public IReadOnlyList<int> Neighbours => _neighbours;

		public LocationUtilityState State { get; private set; }

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			State = LocationUtilityState.WaitingForData;

			// ObserveEveryValueChanged polls each frame and compares the reference, so assigning a
			// new list object triggers propagation but edits inside the same list do not.
			_ct = this.ObserveEveryValueChanged(o => o._neighbours)
			          .Where(l => l != null)
			          .Subscribe(neighbours =>
			                     {
				     if (PropagateNeighbours)
					     propagateNeighbours();
				     else unpropagateNeighbours();
			                     });

			_ct1 = this.ObserveEveryValueChanged(o => o.PropagateNeighbours)
			          .Subscribe(neighbours =>
			                     {
				     if (PropagateNeighbours)
					     propagateNeighbours();
				     else unpropagateNeighbours();
			                     });
			
			_ct2 = GetComponent<LocationDataMapLoader>()
			    .OnDataUpdate.Where(s => s != null)
			    .Subscribe(source =>
			               {
				               _neighbours = source.Neighbours;
			               });;

			onFinishCallback?.Invoke();
		}

		void unpropagateNeighbours()
		{
			var                        idHolder = GetComponent<LocationController>();
			Vector2Int                   coords   = idHolder.GridCoordinates.Value;
			NewLocationGraph graph    = _mapGraph.Value;
			graph.UnregisterAllLocationsExcept(coords);
		}
		
		void propagateNeighbours()
		{
			if (_neighbours == null || _neighbours.Count == 0) return;

			var                        idHolder = GetComponent<LocationController>();
			Vector2Int                   coords   = idHolder.GridCoordinates.Value;
			NewLocationGraph graph    = _mapGraph.Value;
			
			// Each index is one offset from this cell, with y growing upward. For coords (5,5),
			// slot 0 registers at (4,6), slot 4 at (6,5) and slot 7 at (6,4); an id of 0 means
			// that slot has no neighbour.
			for(int i = 0;i < 8;i++){
				if(_neighbours[i] == 0)
					continue;
	  
				Vector2Int neighbourCoords = coords;
				switch(i){
					// Верхняя-левая
					case 0:
						neighbourCoords.x-=1;
						neighbourCoords.y+=1;
						break;
	   
					// Верхняя
					case 1:
						neighbourCoords.y+=1;
						break;
	   
					// Верхняя-правая
					case 2:
						neighbourCoords.x+=1;
						neighbourCoords.y+=1;
						break;
	   
					// Левая
					case 3:
						neighbourCoords.x-=1;
						break;
	   
					// Правая
					case 4:
						neighbourCoords.x+=1;
						break;
	   
					// Нижняя-левая
					case 5:
						neighbourCoords.x-=1;
						neighbourCoords.y-=1;
						break;
	   
					// Нижняя
					case 6:
						neighbourCoords.y-=1;
						break;
	   
					case 7:
						// Нижняя-правая
						neighbourCoords.x+=1;
						neighbourCoords.y-=1;
						break;
				}
	   
	   graph.RegisterLocation(_neighbours[i], neighbourCoords);
			}

			// State becomes Done only after a non-empty list was walked; unpropagating never
			// changes it.
			State = LocationUtilityState.Done;
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			_ct?.Dispose();
			_ct1?.Dispose();
			_ct2?.Dispose();
			State = LocationUtilityState.Disabled;
			PropagateNeighbours = true;
			_neighbours = default;
			_ct = null;
			_ct1 = _ct2 = null;
			onFinishCallback?.Invoke();
		}
	}
}
