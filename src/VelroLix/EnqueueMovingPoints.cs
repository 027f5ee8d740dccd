/*
 * Takes the head of the shared CellList, resolves it through the map graph, queues it as the next
 * moving point and makes it CurrentCell, then purges the shared state and finishes.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace VelroLix {
	public class EnqueueMovingPoints : LocationStateBase {
		[SerializeField]
		private NewLocationGraphValue _mapGraph;
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			var moveController = getComponent<ActorMoveController>();
			var sharedState = getComponent<ActorsMoverSMSharedState>();
			
			// CellList must hold at least one cell here, because indexing an empty list throws.
			var destination = _mapGraph.Value.GetCellByCellGlobalCoordinates(sharedState.CellList[0].GlobalCoordinates);
			
			moveController.EnqueMovingPoint(destination.LocationId, destination.LocalCoordinates);
			sharedState.CurrentCell = destination;
			
			sharedState.Purge();

			done();
		}
	}
}
