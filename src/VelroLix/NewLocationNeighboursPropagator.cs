/*
 * Tracks this location's neighbour list in the shared map graph and registers each reported
 * neighbour id at the grid cell next to this location. Initialize subscribes once; the `??=` keeps
 * a second call from subscribing again until Deinitialize disposes the subscription and clears the
 * field.
 */
using System;
using Prividex.Code.Common.Interfaces;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class NewLocationNeighboursPropagator : MonoBehaviour, IService
	{
		[SerializeField] private NewLocationGraphValue _mapGraph;

		/// <summary>
		/// Holds the neighbour subscription; null means not subscribed, which is what lets
		/// Initialize subscribe again.
		/// </summary>
		private IDisposable _neighboursCt;

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			LocationController locationController = GetComponent<LocationController>();
			// The stream is keyed by this location's id, which is read once, here, at subscribe
			// time.
			_neighboursCt ??= _mapGraph.Value.GetNeighboursObservable(locationController.Id.Value)
				.Where(l => l != null)
				.Subscribe(
					newNeighbours =>
					{
						// An empty list means there is nothing to register; a non-empty one is
						// read at indices 0 to 7.
						if (newNeighbours.Count == 0) return;


						LocationController locationController = GetComponent<LocationController>();

						Vector2Int gridCoords = locationController.GridCoordinates.Value;
						NewLocationGraph graph = _mapGraph.Value;


						// Each index is a direction, in row order from top-left to bottom-right
						// with the centre skipped. For example, at (5,5) a non-zero entry at index
						// 2 is registered at (6,6).
						for (int i = 0; i < 8; i++)
						{
							// Zero marks that no neighbour lies in this direction.
							if (newNeighbours[i] == 0) continue;

							// Vector2Int is a struct, so this is a copy and the location's own
							// coordinates stay unchanged.
							Vector2Int neigbourCoord = gridCoords;
							switch (i)
							{
								case 0: // Left Up
									neigbourCoord.x -= 1;
									neigbourCoord.y += 1;
									break;
								case 1: // Up
									neigbourCoord.y += 1;
									break;
								case 2: // Right Up
									neigbourCoord.x += 1;
									neigbourCoord.y += 1;
									break;
								case 3: // Left
									neigbourCoord.x -= 1;
									break;
								case 4: // Right
									neigbourCoord.x += 1;
									break;
								case 5: // Left Down
									neigbourCoord.x -= 1;
									neigbourCoord.y -= 1;
									break;
								case 6: // Down
									neigbourCoord.y -= 1;
									break;
								case 7: // Right Down
									neigbourCoord.x += 1;
									neigbourCoord.y -= 1;
									break;
							}

							graph.RegisterLocation(newNeighbours[i], neigbourCoord);
						}
					}
				);
		}

		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			// Clearing the field after disposing lets a later Initialize subscribe again.
			_neighboursCt?.Dispose();
			_neighboursCt = null;
		}
	}
}
