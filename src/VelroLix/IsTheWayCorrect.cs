using UnityEngine;

namespace VelroLix
{
	/// <summary>
	/// A path is accepted only when its first step is a neighbour of the hero's current cell.
	/// </summary>
	public class IsTheWayCorrect : LocationStateBase
	{
		[SerializeField] private Vector2IntValue _pointA;
		[SerializeField] private PathValue _path;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			if (_path.Steps.Count == 0)
			{
				no();
				return;
			}

			Vector2Int coord1 = _path.Steps[0].GlobalCoordinates;

			if (isAdjacent(coord1, _pointA.Value))
				yes();
			else
				no();
		}

		/// <summary>
		/// Offset hex rows. The same cell is not adjacent. In the same row, x may differ by 1.
		/// Across rows one apart: below even row 2 at x = 3, lower x is 3 or 4; below odd row 1 at
		/// x = 3, lower x is 2 or 3.
		/// </summary>
		private bool isAdjacent(Vector2Int coords1, Vector2Int coords2)
		{
			if (coords1 == coords2)
				return false;

			if (Mathf.Abs(coords1.y - coords2.y) > 1)
				return false;

			// If coords1.Y == coords2.Y then cells are in the same row, so it doesn't matter which cell is above which cell.
			// It's enough just to check x difference
			if (coords1.y == coords2.y && Mathf.Abs(coords1.x - coords2.x) <= 1)
				return true;

			// Caching higher cell coords and lower cell coords by assuming which one has a lower Y index
			Vector2Int upper = new Vector2Int();
			Vector2Int lower = new Vector2Int();

			if (coords1.y < coords2.y)
			{
				upper = coords1;
				lower = coords2;
			}
			else
			{
				upper = coords2;
				lower = coords1;
			}

			int xDiff = lower.x - upper.x;

			if ((upper.y % 2 == 0) && (xDiff == 0 || xDiff == 1))
				return true;
			// Mathf.Abs is needed because C# % keeps the sign, so a negative odd y gives -1.
			if ((Mathf.Abs((upper.y % 2)) == 1) && (xDiff == 0 || xDiff == -1))
				return true;

			return false;
		}
	}
}
