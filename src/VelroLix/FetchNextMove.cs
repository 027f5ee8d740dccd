/*
 * Moves the first cell of the shared path into the next-step value, removes it from the path and
 * calls done, or calls no when the path is empty.
 */
using UnityEngine;

namespace VelroLix
{
	public class FetchNextMove : LocationStateBase
	{
		[SerializeField] private PathValue _path;
		[SerializeField] private NewCellValue _nextStep;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			NewLocationGraph.Cell curCell = _nextStep.Cell;

			// The loop body runs a single pass, since stop becomes true after the first iteration.
			for (bool stop = false; !stop; stop = true)
			{
				if (_path.Steps.Count == 0)
				{
					no();
					return;
				}

				_nextStep.Cell = _path.Steps[0];
				_path.Steps.RemoveAt(0);
			}

			done();
		}
	}

}
