/*
 * Fills the chat input with an address prefix when a player is targeted by a received name, a
 * context menu action, a clicked message link or a direct call. A public address gets "to[nick]"
 * and a private one gets "prv[nick]". After writing the prefix, each path asks canWriteIn about
 * the current channel. Only when writing there is denied does it publish Common or Private as the
 * wanted channel. Start binds its subscriptions to this component with AddTo, so they end when the
 * component is destroyed.
 */
using Prividex.Code.Common.Interfaces.UI.CharacterInfo;
using TMPro;
using VelroLix.Markup;
using com.rensavik.Unity.Converged;
using UnityEngine;
using UniRx;

namespace VelroLix.Chat
{
	public class ChatInputFieldController : ConvergedMonoBehaviour, ICharacterPrivateMessageInvokeResponder
	{
		[SerializeField]
		private TMP_InputField _inputField;

		[SerializeField]
		private ChatContextMenuActionReactiveStatelessValue _contextMenuActions;

		[SerializeField]
		private ChatChannelReactiveStatelessValue _chatChannelWanted;

		[SerializeField]
		private ChatChannelReactiveStatefulValue _currentChatChannel;

		[SerializeField]
		private ChatMessageLinkReactiveStatelessValue _chatMessageLinkOnMouseClick;

		[SerializeField]
		private StringReactiveStatelessValue _chatMessageNames;

		/// <summary>
		/// Per-channel write permissions read by canWriteIn. The current channel is checked against
		/// one of these before any channel switch.
		/// </summary>
		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInCommon;

		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInTrade;

		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInClan;

		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInRace;

		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInPrivate;

		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInSystem;

		[SerializeField]
		private BoolReactiveStatefulValue _canWriteInLogs;

		private void Start ()
		{
			// Every change the field reports triggers SetInputFieldFocused, which only acts when
			// the field is not already focused.
			_inputField.onValueChanged.AddListener(a => SetInputFieldFocused());
			_chatMessageNames.ReactiveValue.Subscribe(nick => {
				_inputField.text = "to[" + nick + "]";

				// Example: if the current channel is Trade and writing there is allowed, Trade is
				// kept. If writing is denied, Common is requested instead. The prefix is written
				// in both cases.
				if (!canWriteIn(_currentChatChannel.Value))
					_chatChannelWanted.Publish(ChatChannel.Common);
			}).AddTo(this);

			_contextMenuActions.ReactiveValue.Where(a => a.Type == ContextMenuActionType.sendPrivateMessage).Subscribe(
				action => {
					Debug.Log($"ChatInputFieldController recieving private {action}");
					_inputField.text = "prv[" + action.Target.Nick + "]";

					if (!canWriteIn(_currentChatChannel.Value))
						_chatChannelWanted.Publish(ChatChannel.Private);
				}).AddTo(this);

			_contextMenuActions.ReactiveValue.Where(a => a.Type == ContextMenuActionType.sendMessage).Subscribe(
				action => {
					Debug.Log($"ChatInputFieldController recieving public {action}");
					_inputField.text = "to[" + action.Target.Nick + "]";

					if (!canWriteIn(_currentChatChannel.Value))
						_chatChannelWanted.Publish(ChatChannel.Common);
				}).AddTo(this);

			// Link clicks are split by link type. Null values and other kinds of link are filtered
			// out.
			_chatMessageLinkOnMouseClick.ReactiveValue.Where(l => l != null && l is MarkupPrivateMessageLink).Subscribe(
				link => {
					_inputField.text = "prv[" + (link as MarkupPrivateMessageLink).Nick + "]";

					if (!canWriteIn(_currentChatChannel.Value))
						_chatChannelWanted.Publish(ChatChannel.Private);
				}).AddTo(this);

			_chatMessageLinkOnMouseClick.ReactiveValue.Where(l => l != null && l is MarkupAddressedMessageLink).Subscribe(
				link => {

					_inputField.text = "to[" + (link as MarkupAddressedMessageLink).Nick + "]";

					if (!canWriteIn(_currentChatChannel.Value))
						_chatChannelWanted.Publish(ChatChannel.Common);
				}).AddTo(this);
		}

		/// <summary>
		/// Maps a channel to its permission flag. Any value that is not exactly one of the seven
		/// listed channels, such as Nothing or a combined flag value, returns false.
		/// </summary>
		private bool canWriteIn (ChatChannel channel)
		{
			switch (channel)
			{
				case ChatChannel.Common:
					return _canWriteInCommon.Value;
				case ChatChannel.Clan:
					return _canWriteInClan.Value;
				case ChatChannel.Trade:
					return _canWriteInTrade.Value;
				case ChatChannel.Private:
					return _canWriteInPrivate.Value;
				case ChatChannel.Race:
					return _canWriteInRace.Value;
				case ChatChannel.System:
					return _canWriteInSystem.Value;
				case ChatChannel.Logs:
					return _canWriteInLogs.Value;
				default:
					return false;
			}
		}

		/// <summary>
		/// Activate the Input Field and place the Caret text at the end.
		/// </summary>
		public void SetInputFieldFocused()
		{
			// Skipping when the field is already focused leaves the caret where the user placed it
			// while typing.
			if (!_inputField.isFocused)
			{
				_inputField.ActivateInputField();
				_inputField.Select();
				_inputField.caretPosition = _inputField.text.Length;
			}
		}

		public void RespondToCharacterPrivateMessageInvocation (string playerNickname)
		{
			_inputField.text = "prv[" + playerNickname + "]";

			if (!canWriteIn(_currentChatChannel.Value))
				_chatChannelWanted.Publish(ChatChannel.Private);
		}
	}
}
