/*
 * Loops one serialized sprite sequence from a random starting frame, advancing one sprite per
 * base-timer tick and positioning the renderer from each sprite's pivot plus offset.
 */
using UnityEngine;

namespace VelroLix
{
	public sealed class GridObject2DSimpleAnimator : GridObject2DAnimatorBase
	{
		#region SerializedData

		[SerializeField] private Sprite[] _animation;

		#endregion

		#region Private
		private int _currentSpriteIndex;

		protected override void Awake()
		{
			base.Awake();
			_currentSpriteIndex = Random.Range(0, _animation.Length);
		}

		protected override void AnimationUpdate()
		{
			if (_currentSpriteIndex >= _animation.Length) _currentSpriteIndex = 0;

			Sprite spriteForSet = _animation[_currentSpriteIndex];
			_gridObject2DContainerCache.Interface.SpriteRenderer.sprite = spriteForSet;

			//set pivot
			Vector2 pivotInUnits = spriteForSet.pivot / spriteForSet.pixelsPerUnit;
			// Same pivot rule as the actor animator: pivot pixels over pixels per unit, plus
			// _offset, with x counted twice when _tmPivot is set.
			Vector2 newPosition = pivotInUnits * Vector2.right + pivotInUnits * Vector2.up + _offset;

			if (_tmPivot) newPosition += pivotInUnits * Vector2.right;

			_gridObject2DContainerCache.Interface.SpriteRenderer.transform.localPosition = newPosition;

			_currentSpriteIndex = (_currentSpriteIndex + 1) % _animation.Length;
		}

		#endregion
	}
}
