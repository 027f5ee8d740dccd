/*
 * Draws a rectangular outline with four line renderers, each two points long. The corners are
 * computed in the space of a parent transform.
 */
using UnityEngine;

namespace VelroLix
{
	public class LoadableGraphicFrame : MonoBehaviour
	{
		[SerializeField]
		LineRenderer _top;
		[SerializeField]
		LineRenderer _bottom;
		[SerializeField]
		LineRenderer _right;
		[SerializeField]
		LineRenderer _left;
		[SerializeField]
		Transform _parnet;

		void Start()
		{
			// Every side gets the same fixed width of 0.02 at both ends.
			_top.startWidth = 0.02f;
			_top.endWidth = 0.02f;
			_bottom.startWidth = 0.02f;
			_bottom.endWidth = 0.02f;
			_right.startWidth = 0.02f;
			_right.endWidth = 0.02f;
			_left.startWidth = 0.02f;
			_left.endWidth = 0.02f;

			// Each side is a single segment with a start point and an end point.
			_top.positionCount = 2;
			_bottom.positionCount = 2;
			_right.positionCount = 2;
			_left.positionCount = 2;
		}

		/// <summary>
		/// Corners are the parent's origin and size.x units along +x and size.y units along -y, so
		/// the box grows right and downward. The sides run origin, (0,-y), (x,-y), (x,0), back to
		/// origin; TransformPoint converts each corner to world space.
		/// </summary>
		public void SetSize(Vector2Int size)
		{
			_top.SetPositions(new Vector3[]
			{
				_parnet.TransformPoint(Vector3.zero), _parnet.TransformPoint(new Vector3(0f, -size.y, 0f))
			});
			_bottom.SetPositions(new Vector3[]
			{
				_parnet.TransformPoint(new Vector3(0f, -size.y, 0f)), _parnet.TransformPoint(new Vector3(size.x, -size.y, 0f))
			});
			_right.SetPositions(new Vector3[]
			{
				_parnet.TransformPoint(new Vector3(size.x, -size.y, 0f)), _parnet.TransformPoint(new Vector3(size.x, 0, 0f))
			});
			_left.SetPositions(new Vector3[]
			{
				_parnet.TransformPoint(new Vector3(size.x, 0, 0f)), _parnet.TransformPoint(Vector3.zero)
			});
		}
	}
}
