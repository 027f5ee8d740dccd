/*
 * Editor-creatable asset that holds one chat channel settings bundle, listed under the Simple
 * menu.
 */
using UnityEngine;

namespace VelroLix.Chat
{
	[CreateAssetMenu(fileName = nameof(ChatChannelSettingsBundleValue), menuName = "TMagic/Values/Simple/" + nameof(ChatChannelSettingsBundleValue), order = 0)]
	public class ChatChannelSettingsBundleValue : ValueBase<ChatChannelSettingsBundle>
	{
	}
}
