/*
 * Mirrors the battle log into the chat message collection as Logs-channel entries and forwards
 * copy and clear button presses. Start gets the log model through the convergence connector and
 * replays the existing text messages. It then subscribes to new messages and to clears, and
 * OnDestroy removes those handlers.
 */
using System.Collections.Generic;
using com.rensavik.Unity.Convergence.Abstractions;
using Prividex.Code.Common.Interfaces.Battle.Log;
using UnityEngine;

namespace VelroLix.Chat
{
	public class ChatLogMessagerListener : MonoBehaviour
	{
		[SerializeField]
		private ConvergenceConnectorValue _convergence;

		[SerializeField]
		private ChatMessageListReactiveCollectionValue _messagesModel;

		[SerializeField]
		private ChatChannelReactiveStatefulValue _chatChannel;

		private IBattleLogModel _model;

		private void Start()
		{
			IBattleLogModelProvider provider = _convergence.Value.Ask<IBattleLogModelProvider>();
			IBattleLogModel model = provider.GetBattleLogModel();
			_model = model;
			IEnumerable<IBattleLogTextMessageModel> existingTextMessages = model.GetAllTextMessages();

			foreach (IBattleLogTextMessageModel message in existingTextMessages)
				onMessageAdd(message);

			model.OnClear += onClear;
			model.OnTextMessageAdded += onMessageAdd;

		}

		private void OnDestroy()
		{
			// The model is null when Start never assigned one, so there is nothing to unsubscribe.
			if (_model == null) return;

			_model.OnClear -= onClear;
			_model.OnTextMessageAdded -= onMessageAdd;
			_model = null;
		}

		private void onMessageAdd(IBattleLogTextMessageModel message)
		{
			_messagesModel.Value.Add(new ChatMessage(message.Text));
		}

		private void onClear()
		{
			for (int i = 0; i < _messagesModel.Value.Count; i++)
			{
				// The i-- keeps the index on the element that shifts into the removed slot. For
				// example, adjacent Logs entries at 3 and 4 are both removed.
				if (_messagesModel.Value[i].Channel == ChatChannel.Logs)
					_messagesModel.Value.RemoveAt(i--);
			}
		}

		public void CopyLogs()
		{
			IBattleLogCopyButtonClickResponder responder = _convergence.Value.Ask<IBattleLogCopyButtonClickResponder>();

			Debug.Log("IBattleLogCopyButtonClickResponder.RespondToCopyBattleLogButtonClick!");
			responder.RespondToCopyBattleLogButtonClick();
		}

		public void ClearHandler()
		{
			// Clear requests are ignored unless the current channel value includes the Logs flag.
			if ((_chatChannel.Value & ChatChannel.Logs) == 0) return;

			IBattleLogClearButtonClickResponder responder = _convergence.Value.Ask<IBattleLogClearButtonClickResponder>();
			responder.RespondToClearBattleLogButtonClick();
		}
	}
}
