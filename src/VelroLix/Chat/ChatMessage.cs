/*
 * Immutable chat entry built either from a plain battle log line or from a server XML message. The
 * text constructor makes a Logs-channel, Log-type entry stamped with the current Unix time in
 * seconds and leaves every other reference field null. The XML constructor decodes the sender,
 * text, channel, recipients, buttons, URL, reward counts and item lists. Each array stays null
 * when its source element is absent.
 */
using System;
using RestSharp.Contrib;
using VelroLix.XmlModels.ChatMessages;
using UnityEngine;
using Button = VelroLix.XmlModels.ChatMessages.Button;
using Medal = VelroLix.Rewards.Medal;
using Message = VelroLix.XmlModels.ChatMessages.Message;

namespace VelroLix.Chat
{
	public struct ChatMessage
	{
		public readonly FromChatUser From;

		public readonly string Text;

		public readonly Int32 Id;

		public readonly ChatMessageType Type;

		public readonly string TypeWindow;

		public readonly string CustomBackground;

		public readonly Int32 Time;

		public readonly ChatChannel Channel;

		public readonly Boolean ToMe;

		public readonly Boolean FromMe;

		public readonly ToChatUser[] To;

		public readonly string Title;

		public readonly VelroLix.Chat.Button[] Buttons;

		public readonly Chat.Url Url;

		public readonly string UrlImg;

		public readonly Int32 Exp;

		public readonly Int32 Glory;

		public readonly Int32 Frags;

		public readonly Int32 Money;

		public readonly Int32 MoneyReal;

		public readonly Int32 MoneyTeeth;

		public readonly Art[] Arts;

		public readonly Art[] ArtsGet;

		public readonly Art[] ArtsDel;

		public readonly Art[] ArtsItems;

		public readonly string IconsPath;

		public readonly Medal[] Medals;

		public override string ToString() =>
			$"Message. From: {From}; Text: {Text}; Id: {Id}; Type: {Type}; TypeWindow: {TypeWindow}; CustomBackground: {CustomBackground}; Time: {Time}; Channel: {Channel}; ToMe: {ToMe}; FromMe: {FromMe}; To: {To.ToStringArray()}; Title: {Title}; Buttons: {Buttons.ToStringArray()}; Url: {Url}";

		public ChatMessage(string text)
		{
			Text = text;

			From = null;
			Id = 0;
			Type = ChatMessageType.Log;
			TypeWindow = null;
			CustomBackground = null;
			// Seconds since the Unix epoch, taken from UtcNow. The Int32 cast drops the fraction.
			Time = (Int32) (DateTime.UtcNow.Subtract(
				new DateTime(1970, 1, 1)
			)).TotalSeconds;
			Channel = ChatChannel.Logs;
			ToMe = false;
			FromMe = false;
			To = null;
			Title = null;
			Buttons = null;
			Url = null;
			UrlImg = null;
			Exp = 0;
			Glory = 0;
			Frags = 0;
			Money = 0;
			MoneyReal = 0;
			MoneyTeeth = 0;
			Arts = null;
			ArtsGet = null;
			ArtsDel = null;
			ArtsItems = null;
			IconsPath = null;
			Medals = null;
		}

		public ChatMessage(Message message)
		{
			From = message.From == null ? null : new FromChatUser(message.From);
			// Server text arrives HTML-encoded; for example "&lt;b&gt;" becomes "<b>".
			Text = HttpUtility.HtmlDecode(message.Text);
			Id = message.Id.ToInt32();
			// The numeric type code is cast straight to the enum, so codes with no named member
			// still pass through.
			Type = (ChatMessageType) message.Type.ToInt32();
			TypeWindow = message.Type_window;
			CustomBackground = message.Custom_background;
			Time = message.Time.ToInt32();

			// The channel is chosen by the first character only: T gives Trade, C gives Clan, R
			// gives Race and P gives Private. Any other character, including L, Q and S, gives
			// Common. A null or empty channel gives Nothing.
			if (String.IsNullOrEmpty(message.Channel))
				Channel = ChatChannel.Nothing;
			else
				switch (message.Channel[0])
				{
					case 'T':
						Channel = ChatChannel.Trade;
						break;
					case 'C':
						Channel = ChatChannel.Clan;
						break;
					case 'R':
						Channel = ChatChannel.Race;
						break;
					case 'P':
						Channel = ChatChannel.Private;
						break;
					case 'L':
						Channel = ChatChannel.Common;
						break;
					case 'Q':
						Channel = ChatChannel.Common;
						break;
					case 'S':
						Channel = ChatChannel.Common;
						break;
					default:
						Channel = ChatChannel.Common;
						break;
				}

			// Any nonzero parsed value counts as true.
			ToMe = message.To_me.ToInt32() != 0;
			FromMe = message.From_me.ToInt32() != 0;

			if (message.To != null)
			{
				// The recipient array is sized to the user list, so a To element with no users
				// gives an empty array, not null.
				To = new ToChatUser[message.To.User.Count];

				for (Int32 i = 0; i < message.To.User.Count; i++)
					To[i] = new ToChatUser(message.To.User[i]);
			}
			else
			{
				To = null;
			}

			// The message type overrides the character-based channel: a System message lands in
			// System and a Private message lands in Private, whatever its channel string says.
			if (Type == ChatMessageType.System)
				Channel = ChatChannel.System;

			if (Type == ChatMessageType.Private)
				Channel = ChatChannel.Private;

			Title = message.Title;

			if (message.Buttons != null)
			{
				Buttons = new VelroLix.Chat.Button[message.Buttons.Button.Count];
				for (Int32 i = 0; i < message.Buttons.Button.Count; i++)
					Buttons[i] = new VelroLix.Chat.Button(message.Buttons.Button[i]);
			}
			else
			{
				Buttons = null;
			}

			Url = message.Url == null ? null : new Chat.Url(message.Url);
			UrlImg = message.UrlImg;
			// A missing element or an empty count becomes 0 instead of being parsed.
			Exp = String.IsNullOrEmpty(message.Exp?.Count) ? 0 : message.Exp.Count.ToInt32();
			Glory = String.IsNullOrEmpty(message.Glory?.Count) ? 0 : message.Glory.Count.ToInt32();
			Frags = String.IsNullOrEmpty(message.Frags?.Count) ? 0 : message.Frags.Count.ToInt32();
			Money = String.IsNullOrEmpty(message.Money?.Count) ? 0 : message.Money.Count.ToInt32();
			MoneyReal = String.IsNullOrEmpty(message.MoneyReal?.Count) ? 0 : message.MoneyReal.Count.ToInt32();
			MoneyTeeth = String.IsNullOrEmpty(message.MoneyTeeth?.Count) ? 0 : message.MoneyTeeth.Count.ToInt32();

			// Each art list is copied element by element into Art values. A missing list stays
			// null rather than empty, so readers must check for null.
			if (message.Arts != null)
			{
				Arts = new Art[message.Arts.Art.Count];
				for (Int32 i = 0; i < message.Arts.Art.Count; i++)
					Arts[i] = new Art(message.Arts.Art[i]);
			}
			else
			{
				Arts = null;
			}

			if (message.ArtsGet != null)
			{
				ArtsGet = new Art[message.ArtsGet.Art.Count];
				for (Int32 i = 0; i < message.ArtsGet.Art.Count; i++)
					ArtsGet[i] = new Art(message.ArtsGet.Art[i]);
			}
			else
			{
				ArtsGet = null;
			}

			if (message.ArtsDel != null)
			{
				ArtsDel = new Art[message.ArtsDel.Art.Count];
				for (Int32 i = 0; i < message.ArtsDel.Art.Count; i++)
					ArtsDel[i] = new Art(message.ArtsDel.Art[i]);
			}
			else
			{
				ArtsDel = null;
			}

			if (message.ArtsItems != null)
			{
				ArtsItems = new Art[message.ArtsItems.Art.Count];
				for (Int32 i = 0; i < message.ArtsItems.Art.Count; i++)
					ArtsItems[i] = new Art(message.ArtsItems.Art[i]);
			}
			else
			{
				ArtsItems = null;
			}

			// The icon directory is UrlImg cut before its last slash, so "icons/medals/gold.png"
			// gives "icons/medals". With no slash, LastIndexOf returns -1, Math.Max clamps it to 0
			// and the result is empty. A null UrlImg stays null.
			IconsPath = UrlImg?.Substring(0, Math.Max(0, UrlImg.LastIndexOf('/')));

			if (message.Item == null)
			{
				Medals = null;
			}
			else
			{
				// Each medal gets the shared icon directory derived above, so IconsPath must be
				// set before this loop.
				Medals = new Medal[message.Item.Count];
				for (Int32 i = 0; i < message.Item.Count; i++)
					Medals[i] = new Medal(message.Item[i], IconsPath);
			}
		}
	}
}
