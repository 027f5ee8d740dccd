/*
 * Invokes onDelayedCall after delayFrames frames. Each DelayedCall restarts the countdown, and
 * CancelDelayedCall drops a pending call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerDelayedCallFrames : MonoBehaviour
	{
		[SerializeField] private int delayFrames;
		[SerializeField] private UnityEvent onDelayedCall;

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
			// With delayFrames 0 or less the loop is skipped and the event fires inside the
			// DelayedCall call itself.
			for (int i = 0; i < delayFrames; i++)
			{
				yield return null;
			}
			onDelayedCall?.Invoke();
		}
	}
}
