/*
 * Animator state base that, on entering, starts the inherited validation routine with a check that
 * is true whenever the connected flag is false, and passes disconnected along with it.
 */
using UnityEngine;

namespace VelroLix
{
	public abstract class ConnectCheckingStateBase : ValidationRoutineStateBase
	{
		[SerializeField] private BoolValue _connected;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateEnter(animator, stateInfo, layerIndex);
			runValidationRoutine(isDisconnected, disconnected);
		}

		private bool isDisconnected()
		{
			return !_connected.Value;
		}

		public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			base.OnStateExit(animator, stateInfo, layerIndex);
		}
	}
}
