/*
 * Tells whether the target cell pointB can be entered: no when its surface type shares no flag
 * with the traversable mask or when the cell is not race-wise traversable by the hero's race, yes
 * otherwise.
 */
using UnityEngine;

namespace VelroLix
{
	public class IsIntentionTraversable : LocationStateBase
	{
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private NewLocationGraphValue _mapGraph;
		[SerializeField] private CellSurfaceTypeValue _traversableMask;
		[SerializeField] private ActorRaceValue _heroRace;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			NewLocationGraph graph = _mapGraph.Value;

			NewLocationGraph.Cell cell = graph.GetCellByCellGlobalCoordinates(_pointB.Value);

			// One overlapping flag is enough; a mask of UnBlocked | NeutralZone accepts a cell of
			// either type.
			if ((cell.SurfaceType & _traversableMask.Value) == 0)
			{
				no();
				return;
			}

			if (!cell.IsRaceWiseTraversableBy(_heroRace.Value))
			{
				no();
				return;
			}

			yes();
			return;
		}
	}
}
