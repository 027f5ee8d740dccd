/*
 * Invokes a serialized UnityEvent after a fixed delay; each DelayedCall restarts the countdown,
 * and CancelDelayedCall drops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerDelayedCall : MonoBehaviour
	{
		[SerializeField] private float delaySeconds;
		[SerializeField] private UnityEvent onDelayedCall;

		private WaitForSeconds wait;

		void Awake() 
		{ 
			// The wait object is built once here, so changing delaySeconds after Awake does not
			// change later delays.
			wait = new WaitForSeconds(delaySeconds);
		}

		public void CancelDelayedCall()
		{
			StopAllCoroutines();
		}

		public void DelayedCall()
		{
			StopAllCoroutines();
			StartCoroutine(Go());
		}

		private IEnumerator Go()
		{
			yield return wait;

			onDelayedCall?.Invoke();
		}
	}
}
