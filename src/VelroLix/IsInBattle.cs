/*
 * Checks whether the hero's current cell pointA holds a battle while a move is pending. With no
 * pending move (pointA equals pointB) it calls done; if the cell's Battle flag is set it cancels
 * the move by setting pointB to pointA and calls yes, otherwise no.
 */
using UnityEngine;

namespace VelroLix
{
	public class IsInBattle : LocationStateBase
	{
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private ActorViewWrapperEnumerableValue _actorViews;
		[SerializeField] private ActorRaceValue _heroRace;
		[SerializeField] private NewLocationGraphValue _mapGraph;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (_pointA.Value == _pointB.Value)
			{
				done();
				return;
			}

			NewLocationGraph graph = _mapGraph.Value;

			NewLocationGraph.Cell cell = graph.GetCellByCellGlobalCoordinates(_pointA.Value);

			if (cell.Battle)
			{
				_pointB.Publish(_pointA.Value);
				yes();
				return;
			}
			else
				no();
		}
	}
}
