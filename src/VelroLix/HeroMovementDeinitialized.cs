/*
 * Marks the state in which hero movement may be torn down. Entering clears the next cell and sets
 * SaveToDestroy; exiting clears the next cell again, cancels any target by setting pointB to
 * pointA, and clears SaveToDestroy.
 */
using UnityEngine;

namespace VelroLix
{
	public class HeroMovementDeinitialized : LocationStateBase
	{
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private NewCellValue _nextCell;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			_nextCell.Cell = null;
			SaveToDestroy = true;
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// When this behaviour is disabled, the base entry logic runs first, before the exit
			// steps.
			if (!enabled)
				base.OnStateEnter(animator, stateInfo, layerIndex);
			_pointB.Publish(_pointA.Value);
			_nextCell.Cell = null;
			SaveToDestroy = false;
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}
}
