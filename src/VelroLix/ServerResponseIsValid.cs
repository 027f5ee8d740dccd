/*
 * Animator state that always takes the yes branch after the base entry logic, so any server
 * response that reaches it is treated as valid.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Random = UnityEngine.Random;


namespace VelroLix {

	public class ServerResponseIsValid : ServerAskingServerStateBase {
		[SerializeField] private NewCellValue _nextStep = null;
		[SerializeField] private IntValue _lastApprovedLocationId = null;
		[SerializeField] private Vector2IntValue _lastApprovedLocalCoordinates = null;
		[SerializeField] private IntValue _serverGivesWrongAnswersTimesCounter = null;
		[SerializeField] private IntValue _serverGivesWrongAnswersTimesAllowed = null;



		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) {
			base.OnStateEnter(animator, stateInfo, layerIndex);
			this.yes();
		}
	}
}
