/*
 * Handles waiting for the server's reply to a move. The base class validation routine is given a
 * check that reads the answered-to-move flag, with yes as the follow-up action, so when and how
 * often the flag is checked is decided there.
 */
using UnityEngine;


namespace VelroLix {
	public class ServerAnswersInTime : ServerAskingServerStateBase {
		[SerializeField] private NewCellValue _nextStep = null;
		[SerializeField] private IntValue _lastApprovedLocationId = null;
		[SerializeField] private Vector2IntValue _lastApprovedLocalCoordinates = null;
		[SerializeField] private IntValue _askingAttempts = null;
		[SerializeField] private IntValue _askingAttemptsAllowed = null;
		[SerializeField] private BoolValue _serverQueryExponentialRetryTime = null;
		[SerializeField] private FloatValue _serverQueryRetryTimeout = null;
		[SerializeField] private BoolValue _serverAnsweredToMove = null;

		private bool _answered = false;

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);

			this.runValidationRoutine(
				() => this._serverAnsweredToMove.Value,
				this.yes
			);
		}
	}
}
