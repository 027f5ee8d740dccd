/*
 * Fast updates accumulate frame time and, once the interval is reached, keep only the remainder
 * and call AnimationUpdate once.
 */
using UnityEngine;

namespace VelroLix
{
	public abstract class GridObject2DAnimatorBase : FastUpdatableMonoBehaviour
	{
		#region SerializedData

		[SerializeField] private int _animationPassedFrames = 3;
		[SerializeField] protected Vector2 _offset;
		[SerializeField] protected bool _tmPivot = true;
		[SerializeField] protected GridObject2DContainer _gridObject2DContainerCache;

		#endregion

		#region UnityCallbacks

		/// <summary>
		/// With the default 3 frames the interval is 3/60 = 0.05 s.
		/// </summary>
		protected virtual void Awake()
		{
			//60 fps game so is number of sprite frames is also 60
			_timeBetweenFrames = (float)_animationPassedFrames / 60;
		}

		protected sealed override void FastUpdate()
		{
			_timeCounter += Time.deltaTime;
			if (_timeCounter < _timeBetweenFrames) return;
			
			// Even if several intervals passed, e.g. 0.11 s against 0.05 s, only one frame
			// advances and 0.01 s carries over.
			_timeCounter = _timeCounter % _timeBetweenFrames;
			AnimationUpdate();
		}

		#endregion
		#region Private

		private float _timeBetweenFrames;
		private float _timeCounter;
		
		protected virtual void AnimationUpdate()
		{
			
		}
		
		#endregion
	}
}
