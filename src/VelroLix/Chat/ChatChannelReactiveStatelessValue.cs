/*
 * Editor-creatable asset that carries chat channel values, listed under the Reactive Stateless
 * menu.
 */
using UnityEngine;

namespace VelroLix.Chat
{
	[CreateAssetMenu(fileName = nameof(ChatChannelReactiveStatelessValue), menuName = "TMagic/Values/Reactive Stateless/" + nameof(ChatChannelReactiveStatelessValue), order = 0)]
	public class ChatChannelReactiveStatelessValue : ReactiveStatelessValueBase<ChatChannel>
	{
	}
}
