/*
 * Clears the shared path's steps on state entry and calls done, dropping any moves still queued.
 */
using UnityEngine;

namespace VelroLix
{
	public class DiscardPath : LocationStateBase
	{
		[SerializeField] private PathValue _path;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			_path.Steps.Clear();

			done();
		}
	}
}
