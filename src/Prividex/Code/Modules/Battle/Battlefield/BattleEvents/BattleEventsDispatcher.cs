/*
 * Turns callbacks for a new battlefield, battle startup, server notifications and test messages
 * into typed battle event objects and fans each one out to responders found through the
 * convergence. Every event goes first to responders registered for its exact type, then to all
 * untyped battle event responders. The component registers with the convergence in Awake and
 * unregisters in OnDestroy.
 */
using Prividex.Code.Common.Interfaces.Battle;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents
{
	internal class BattleEventsDispatcher : MonoBehaviour, 
		INewBattlefieldResponder,
		IBattleEventsDispatcher,
		IBattleStartupResponder,
		IBattleNotificationFromServerResponder,
		ITestMessageFromServerResponder
	{
		/// <summary>
		/// Must be assigned in the inspector: Awake uses it without a null check, while OnDestroy
		/// tolerates null.
		/// </summary>
		[SerializeField]
		private AbstractConvergence convergence;

		private void Awake()
		{
			convergence.Register(this);
		}

		private void OnDestroy()
		{
			convergence?.Unregister(this);
		}

		public void RespondToNewBattlefield(GameObject newBattlefield,
			IBattlefieldModel newBattlefieldModel,
			IAllBattleParticipantsModel allBattleParticipantsModel)
		{
			BattleEventNewBattlefield battleEvent = new BattleEventNewBattlefield
			{
				BattlefieldModel = newBattlefieldModel,
				ParticipantsModel = allBattleParticipantsModel,
				GameObject = newBattlefield
			};
			
			DispatchEvent(battleEvent);
		}

		public void RespondToBattleStartup()
		{
			DispatchEvent(new BattleEventBattleStartup());
		}

		public void RespondToBattleNotificationFromServer(InstantNotificationData notificationData)
		{
			DispatchEvent(new BattleEventNotification() {NotificationData = notificationData});
		}

		public void DispatchEvent<T>(T @event)
			where T : AbstractBattleEvent
		{
			// Responders for the exact type T run before the untyped responders on the next line,
			// so a responder implementing both interfaces receives the same event twice.
			convergence.AskAll<IBattleEventResponder<T>>().ForEach(responder => responder.RespondToBattleEvent(@event));
			convergence.AskAll<IBattleEventResponder>().ForEach(responder => responder.RespondToBattleEvent(@event));
		}
		
		public void RespondToTestMessageFromServer(TestMessageData testMessageData)
		{
			// Only the message's parameters are copied into the event.
			DispatchEvent(new BattleEventTestMessage() {Parameters = testMessageData.Parameters});
		}
	}
}
