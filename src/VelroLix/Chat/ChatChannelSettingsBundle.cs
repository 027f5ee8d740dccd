/*
 * Serializable group of chat settings with one field per channel, so a whole configuration can be
 * stored and edited as one value. Every entry starts at the default font size.
 */
using System;
using UnityEngine;

namespace VelroLix.Chat
{
	[Serializable]
	public class ChatChannelSettingsBundle
	{
		public ChatChannelSettings Common = new ChatChannelSettings (
			ChatChannel.Common,
			ChatChannelSettings.DefaultFontSize,
			true);

		public ChatChannelSettings Trade = new ChatChannelSettings (
			ChatChannel.Trade,
			ChatChannelSettings.DefaultFontSize,
			true);

		public ChatChannelSettings Clan = new ChatChannelSettings (
			ChatChannel.Clan,
			ChatChannelSettings.DefaultFontSize,
			true);

		public ChatChannelSettings Private = new ChatChannelSettings (
			ChatChannel.Private,
			ChatChannelSettings.DefaultFontSize,
			true);

		public ChatChannelSettings Race = new ChatChannelSettings (
			ChatChannel.Race,
			ChatChannelSettings.DefaultFontSize,
			true);

		public ChatChannelSettings System = new ChatChannelSettings (
			ChatChannel.System,
			ChatChannelSettings.DefaultFontSize,
			true);

		/// <summary>
		/// Logs is the only entry whose third argument is false. Every other channel passes true.
		/// </summary>
		public ChatChannelSettings Logs = new ChatChannelSettings (
			ChatChannel.Logs,
			ChatChannelSettings.DefaultFontSize,
			false);
	}
}
