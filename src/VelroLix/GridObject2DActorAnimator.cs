/*
 * Plays looping sprite sequences for an actor, choosing among serialized breath and walk arrays
 * from movement direction and magnitude. Move snaps the direction to the nearest of eight
 * directions in the x-z plane, where forward counts as top and back as bottom, and queues breath
 * frames for zero or negative magnitude and walk frames for positive. AnimationUpdate, driven by
 * the base timer, switches to the queued sequence from its first frame, shows the current sprite
 * and positions the renderer from that sprite's pivot.
 */
using System;
using UnityEngine;

namespace VelroLix
{
	/// <summary>
	/// Serializable event carrying a direction and magnitude, matching Move's parameters so it can
	/// be wired in the inspector.
	/// </summary>
	[Serializable]
	public class ActorMoveUnityEvent : UnityEngine.Events.UnityEvent<UnityEngine.Vector3, float>
	{}
	
	public class GridObject2DActorAnimator : GridObject2DAnimatorBase
	{
		#region SerializedData

		[SerializeField] private Sprite[] _breathBottomLeft;
		[SerializeField] private Sprite[] _breathBottomRight;
		[SerializeField] private Sprite[] _breathLeft;
		[SerializeField] private Sprite[] _breathRight;
		[SerializeField] private Sprite[] _breathTopLeft;
		[SerializeField] private Sprite[] _breathTopRight;
		[SerializeField] private Sprite[] _breathBottom;

		[SerializeField] private Sprite[] _walkBottomLeft;
		[SerializeField] private Sprite[] _walkBottomRight;
		[SerializeField] private Sprite[] _walkLeft;
		[SerializeField] private Sprite[] _walkRight;
		[SerializeField] private Sprite[] _walkTopLeft;
		[SerializeField] private Sprite[] _walkTopRight;

		#endregion

		#region Private

		/// <summary>
		/// Directions lie in the x-z plane with forward as top and back as bottom; diagonals are
		/// normalized to length 1.
		/// </summary>
		private readonly Vector3 _topVector = Vector3.forward;
		private readonly Vector3 _backVector = Vector3.back;
		private readonly Vector3 _leftVector = Vector3.left;
		private readonly Vector3 _rightVector = Vector3.right;
		private readonly Vector3 _topLeftVector = (Vector3.forward + Vector3.left).normalized;
		private readonly Vector3 _topRightVector = (Vector3.forward + Vector3.right).normalized;
		private readonly Vector3 _backLeftVector = (Vector3.back + Vector3.left).normalized;
		private readonly Vector3 _backRightVector = (Vector3.back + Vector3.right).normalized;

		private Sprite[] _activeAnimation;
		private Sprite[] _nextAnimation;
		private int _currentSpriteIndex;
		/// <summary>
		/// Reused buffer of distance and direction pairs, refilled on every formatDirection call.
		/// </summary>
		private (float, Vector3)[] candidateDirections = new (float, Vector3)[8];

		protected override void Awake()
		{
			base.Awake();
			_currentSpriteIndex = UnityEngine.Random.Range(0, _breathBottom.Length);
		}

		protected override void AnimationUpdate()
		{
			// Nothing to play until Move has queued a sequence.
			if (_activeAnimation == null && _nextAnimation == null) return;
			if (_nextAnimation != _activeAnimation)
			{
				// A newly queued sequence restarts from its first frame.
				_activeAnimation = _nextAnimation;
				_currentSpriteIndex = 0;
			}

			if (_currentSpriteIndex >= _activeAnimation.Length) _currentSpriteIndex = 0;

			
			Sprite spriteForSet = _activeAnimation[_currentSpriteIndex];
			_gridObject2DContainerCache.Interface.SpriteRenderer.sprite = spriteForSet;
			
			//set pivot
			Vector2 pivotInUnits = spriteForSet.pivot / spriteForSet.pixelsPerUnit;
			// The pivot is in pixels; dividing by pixels per unit gives units, e.g. pivot (64,32)
			// at 32 per unit gives (2,1); with a zero offset and _tmPivot set, x is added twice,
			// giving (4,1).
			Vector2 newPosition = pivotInUnits * Vector2.right + pivotInUnits * Vector2.up + _offset;

			if (_tmPivot) newPosition += pivotInUnits * Vector2.right;
			
			_gridObject2DContainerCache.Interface.SpriteRenderer.transform.localPosition = newPosition;
			
			_currentSpriteIndex = (_currentSpriteIndex + 1) % _activeAnimation.Length;
		}

		public void Move(Vector3 direction, float magnitude)
		{
			Vector3 formattedDirection = formatDirection(direction);
			// A direction nearest to forward matches none of these branches, so the queued
			// sequence stays as it was; back always uses the idle-down frames regardless of
			// magnitude.
			if (formattedDirection == _backVector)
				_nextAnimation = _breathBottom;
			else if (formattedDirection == _rightVector)
				_nextAnimation = magnitude > 0 ? _walkRight : _breathRight;
			else if (formattedDirection == _leftVector)
				_nextAnimation = magnitude > 0 ? _walkLeft : _breathLeft;
			else if (formattedDirection == _backRightVector)
				_nextAnimation = magnitude > 0 ? _walkBottomRight : _breathBottomRight;
			else if (formattedDirection == _backLeftVector)
				_nextAnimation = magnitude > 0 ? _walkBottomLeft : _breathBottomLeft;
			else if (formattedDirection == _topRightVector)
				_nextAnimation = magnitude > 0 ? _walkTopRight : _breathTopRight;
			else if(formattedDirection == _topLeftVector)
				_nextAnimation = magnitude > 0 ? _walkTopLeft : _breathTopLeft;
		}

		private Vector3 formatDirection(Vector3 direction)
		{
			candidateDirections[0] = ((direction - _topVector).magnitude, _topVector);
			candidateDirections[1] = ((direction - _backVector).magnitude, _backVector);
			candidateDirections[2] = ((direction - _leftVector).magnitude, _leftVector);
			candidateDirections[3] = ((direction - _rightVector).magnitude, _rightVector);
			candidateDirections[4] = ((direction - _topLeftVector).magnitude, _topLeftVector);
			candidateDirections[5] = ((direction - _topRightVector).magnitude, _topRightVector);
			candidateDirections[6] = ((direction - _backLeftVector).magnitude, _backLeftVector);
			candidateDirections[7] = ((direction - _backRightVector).magnitude, _backRightVector);

			// Strict less-than keeps the earliest candidate on ties, so a zero vector, 1 away from
			// every candidate, yields top; e.g. (0.9,0,0.2) is 0.22 from right and 0.54 from
			// top-right, so right wins.
			float min = Single.MaxValue;
			Vector3 re = default;
			for (int i = 0; i < candidateDirections.Length; i++)
			{
				if (candidateDirections[i].Item1 < min)
				{
					min = candidateDirections[i].Item1;
					re = candidateDirections[i].Item2;
				}
			}

			return re;
		}

		#endregion
	}
}
