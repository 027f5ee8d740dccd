/*
 * Editor-creatable asset that holds a chat channel value, listed under the Reactive Stateful menu.
 */
using UnityEngine;

namespace VelroLix.Chat
{
	[CreateAssetMenu(fileName = nameof(ChatChannelReactiveStatefulValue), menuName = "TMagic/Values/Reactive Stateful/" + nameof(ChatChannelReactiveStatefulValue), order = 0)]
	public class ChatChannelReactiveStatefulValue : ReactiveStatefulValueBase<ChatChannel>
	{
	}
}
