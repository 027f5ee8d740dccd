using System;

using UnityEngine;

namespace VelroLix.Common
{
	/// <summary>
	/// Moves Value toward a target over time; the owner must call Update each frame.
	/// </summary>
	public class ValueInterpolator
	{
		[Tooltip("When interpolating, use unscaled time. This is useful for games that have a pause mechanism or otherwise adjust the game timescale.")]
		public bool UseUnscaledTime = true;

		public float UnitsPerSecond = 30f;

		[HideInInspector] public bool SmoothLerpToTarget = false;
		[HideInInspector] public float SmoothUnitLerpRatio = 0.5f;

		/// <summary>
		/// Gaps below this count as reaching the target, so the value ends on it exactly.
		/// </summary>
		private const float smallNumber = 0.0000001f; // 1e-7
		private float targetValue;
		private float oldValue;

		public bool AnimatingValue { get; private set; }

		public event Action InterpolationStarted;

		public event Action InterpolationDone;

		private bool enabled;

		public event Action<float> OnValueUpdate;

		public float Velocity { get; private set; }

		private float _value;
		public float Value
		{
			get => _value;
			set
			{
				if (_value != value)
				{
					_value = value;
					OnValueUpdate?.Invoke(value);
				}
			}
		}
		/// <summary>
		/// Setting Value here raises OnValueUpdate only when the initial value is not zero.
		/// </summary>
		public ValueInterpolator(float initialValue)
		{
			Value = initialValue;
		}

		public void SetTargetValue(float target)
		{
			// Read before the change so a restart during an animation does not raise
			// InterpolationStarted again.
			bool animatingValue = AnimatingValue;
			this.targetValue = target;
			float delta = Mathf.Abs(this.targetValue - this.Value);
			if (delta > smallNumber)
			{
				// enable animation
				AnimatingValue = true;
				enabled = true;

				if (InterpolationStarted != null && !animatingValue)
				{
					InterpolationStarted();
				}
			}
			else
			{
				// we are basically there, update the final state
				Value = target;
				AnimatingValue = false;
			}
		}

		/// <summary>
		/// time-independent interpolation between start and target
		/// the ratio should resolve to the same value independent of the frame-rate.
		/// </summary>
		public static float NonLinearInterpolateTo(float start, float target, float deltaTime, float speed)
		{
			// speed <= 0 will be interpreted as infinity
			if (speed <= 0.0f)
			{
				return target;
			}

			float diff = Mathf.Abs(target - start);
			if (diff <= Mathf.Epsilon)
			{
				return target;
			}

			// adjust for the fact that speed is in 'units per second'
			float ratio = Mathf.Clamp(deltaTime * speed, 0.0f, 1.0f);

			return start + ratio * (target - start);
		}

 
		public void Update()
		{
			// Stays idle until the next SetTargetValue that leaves a real gap.
			if (!enabled) return;

			float deltaTime = UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
			bool stillAnimating = false;

			if (AnimatingValue)
			{
				float target = targetValue;
				if (SmoothLerpToTarget)
				{
					// Lerps toward a point partway to the target each frame, which slows the
					// approach further.
					target = Mathf.Lerp(this.Value, target, this.SmoothUnitLerpRatio);
				}

				float nextValue = NonLinearInterpolateTo(Value, target, deltaTime, UnitsPerSecond);
				// A step that no longer moves the value (float rounding, a few steps short of the
				// target) also counts as reaching it.
				if (Mathf.Abs(targetValue - nextValue) <= smallNumber || (nextValue == Value && deltaTime > 0))
				{
					nextValue = targetValue;
					AnimatingValue = false;
				}
				else
				{
					stillAnimating = true;
				}

				Value = nextValue;

				// keep track of how fast the value is changing
				Velocity = oldValue - nextValue;
				oldValue = nextValue;
			}

			// action that animating values is done
			if (!stillAnimating)
			{
				if (InterpolationDone != null)
				{
					InterpolationDone();
				}

				enabled = false;
			}
		}
	}
}
