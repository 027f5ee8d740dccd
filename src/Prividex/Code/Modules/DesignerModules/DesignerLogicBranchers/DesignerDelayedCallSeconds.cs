/*
 * Invokes onDelayedCall delaySeconds after DelayedCall. A new DelayedCall restarts the wait, and
 * CancelDelayedCall drops a pending call.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;


namespace Prividex.Code.Modules.DesignerModules.DesignerLogicBranchers
{
	internal class DesignerDelayedCallSeconds : MonoBehaviour
	{
		[SerializeField] private float delaySeconds;
		[SerializeField] private UnityEvent onDelayedCall;
		
		/// <summary>
		/// Built once in Awake, so changing delaySeconds afterwards does not change the wait.
		/// </summary>
		private WaitForSeconds wait;

		private void Awake()
		{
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
