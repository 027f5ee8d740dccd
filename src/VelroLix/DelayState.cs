using System;
using UniRx;
using UnityEngine;

namespace VelroLix
{
	public class DelayState : LocationStateBase
	{
		[SerializeField] private float _delay = 0;
		[SerializeField] private bool _random;
		[SerializeField] [Range(0f, float.MaxValue)] private float _randomMin;
		[Range(0f, float.MaxValue)]
		[SerializeField] private float _randomMax;

		private IDisposable _ct;
		
		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);

			// With _random set, the delay is drawn between _randomMin and _randomMax; otherwise
			// _delay is used.
			var delay = _random ? UnityEngine.Random.Range(_randomMin, _randomMax) : _delay;
			// Timer fires once, so done() runs a single time after the delay unless the state exits
			// and disposes it first.
			_ct = Observable.Timer(TimeSpan.FromSeconds(delay)).Subscribe(_ => done());
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			// Disposing here stops further done() calls after the state is left.
			_ct?.Dispose();
			_ct = null;
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}
}
