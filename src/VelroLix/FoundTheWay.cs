/*
 * Checks the shared path before moving on. A missing or empty step list, or a first step whose
 * coordinates are not in the current graph, cancels the move by setting pointB to pointA and calls
 * no; otherwise it calls yes.
 */
using UnityEngine;

namespace VelroLix
{
	public class FoundTheWay : LocationStateBase
	{
		[SerializeField] private PathValue _path;
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private Vector2IntValue _pointB;
		[SerializeField] private NewLocationGraphValue _mapGraph;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			Debug.LogWarning($"Found the way: _path.Steps = {_path.Steps?.Count}");
			if (_path.Steps == null || _path.Steps.Count == 0 ||
			    !_mapGraph.Value.ContainsCellGlobalCoordinates(_path.Steps[0].GlobalCoordinates))
			{
				_pointB.Publish(_pointA.Value);
				no();
			}
			else
				yes();
		}
	}
}
