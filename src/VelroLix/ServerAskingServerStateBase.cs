/*
 * Abstract base for states that talk to the server. It gives them the command provider they send
 * requests through, plus two shared name strings.
 */
using UnityEngine;
using UnityEngine.UI;


namespace VelroLix {
	public abstract class ServerAskingServerStateBase : ReloadCheckingStateBase {
		[SerializeField] protected CaCommandsDataProviderContainer _caCommandsDataProviderContainer = null;


		protected readonly string ServerAskingAttemptsName = "ServerAskingAttempts";
		protected readonly string ServerGivesWrongAnswerTimesName = "ServerGivesWrongAnswerTimes";


	}
}
