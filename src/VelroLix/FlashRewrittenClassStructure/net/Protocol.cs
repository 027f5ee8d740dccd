/*
 * Holds the protocol tables. Commands are keyed by numeric id, and each has a name, the field
 * types sent (argsOut) and the field types expected back (argsIn); events are keyed by id with
 * their field types. The static constructor fills both tables and then builds name-to-id maps, so
 * lookups work in both directions from the first use of the class. Each schema is a FlashArray of
 * CommandDataType values that CommandDataParser.Parse walks in order, and a nested FlashArray
 * marks a counted, repeated group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlashSubstitutes;

namespace VelroLix.FlashRewrittenClassStructure.net
{
	public static class Protocol
	{
		public struct CommandsStruct
		{
			public string name;

			public FlashArray argsOut;

			public FlashArray argsIn;

			/// <summary>
			/// Equality looks only at name. obj must be a CommandsStruct, or the cast throws.
			/// </summary>
			public override bool Equals(object obj)
			{
				return ((CommandsStruct)obj).name == name;
			}

			public override int GetHashCode()
			{
				int num = -1596188071;
				num = num * -1521134295 + EqualityComparer<string>.Default.GetHashCode(name);
				num = num * -1521134295 + EqualityComparer<FlashArray>.Default.GetHashCode(argsOut);
				return num * -1521134295 + EqualityComparer<FlashArray>.Default.GetHashCode(argsIn);
			}
		}

		public struct EventsStruct
		{
			public string name;

			public FlashArray args;

			/// <summary>
			/// Only name is compared here as well, and obj must be an EventsStruct or the cast
			/// throws.
			/// </summary>
			public override bool Equals(object obj)
			{
				return ((EventsStruct)obj).name == name;
			}

			public override int GetHashCode()
			{
				int num = -1296732398;
				num = num * -1521134295 + EqualityComparer<string>.Default.GetHashCode(name);
				return num * -1521134295 + EqualityComparer<FlashArray>.Default.GetHashCode(args);
			}
		}

		private static readonly FlashObject Commands;

		private static readonly FlashObject CommandIds;

		private static readonly FlashObject EventIds;

		private static readonly FlashObject Events;

		public const int CsInvalid = 0;

		public const int CsSuccess = 1;

		public const int CsFailed = 2;

		public const int CsWrongParam = 3;

		public const int CsAlreadyExists = 4;

		public const int CsExpired = 5;

		public const int CsNotFound = 6;

		public const int CsNotReady = 7;

		public const int CsWrongState = 8;

		public const int CsPending = 9;

		public const int CsPendingEnd = 10;

		public const int CsExtendedError = 16384;

		public const int CmdEvent = 4;

		static Protocol()
		{
			Commands = new FlashObject();
			CommandIds = new FlashObject();
			EventIds = new FlashObject();
			Events = new FlashObject();
			// Command ids 3, 4 and 13 have no entry. An empty argsIn makes Parse return an empty
			// array.
			Commands[1] = new CommandsStruct{ name = "CA_HANDSHAKE", argsOut = new FlashArray(null) { CommandDataType.Int, CommandDataType.Uint, CommandDataType.Int }, argsIn = new FlashArray(null) };
			Commands[2] = new CommandsStruct{ name = "CA_NOOP", argsOut = new FlashArray(null), argsIn = new FlashArray(null) };
			// CA_MAP_GET ends in map cells but carries no command-14 handling, so
			// parseMapGetMapCells gets locId 0 unless the caller passes 14 to Parse.
			Commands[5] = new CommandsStruct{ name = "CA_MAP_GET", argsOut = new FlashArray(null), argsIn = new FlashArray(null) { CommandDataType.Int, CommandDataType.Int, CommandDataType.MapGetMapCells } };
			Commands[6] = new CommandsStruct{ name = "CA_INFO", argsOut = new FlashArray(null), argsIn = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Byte, CommandDataType.String } };
			Commands[7] = new CommandsStruct{ name = "CA_STATUS", argsOut = new FlashArray(null), argsIn = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Short } };
			Commands[8] = new CommandsStruct{ name = "CA_MAP_INFO", argsOut = new FlashArray(null) { CommandDataType.Int }, argsIn = new FlashArray(null) { CommandDataType.Int, CommandDataType.String, CommandDataType.Int } };
			Commands[9] = new CommandsStruct{ name = "CA_GET_NPC_INFO", argsOut = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte }, argsIn = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Int, CommandDataType.String, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Int } };
			// Parse flattens the trailing one-field group {Int} into one list of ids, which
			// follows the nine fixed fields.
			Commands[10] = new CommandsStruct{ name = "CA_GET_CLIENT_IDS", argsOut = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Int, CommandDataType.Short, CommandDataType.Short }, argsIn = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Int, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, new FlashArray(null) { CommandDataType.Int } } };
			// Both directions are a single counted group. The reply group has five fields, so
			// Parse returns one array per entry, shaped [int, string, short, short, short].
			Commands[11] = new CommandsStruct{ name = "CA_GET_CLIENT_INFO", argsOut = new FlashArray(null) { new FlashArray(null) { CommandDataType.Int } }, argsIn = new FlashArray(null) { new FlashArray(null) { CommandDataType.Int, CommandDataType.String, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short } } };
			Commands[12] = new CommandsStruct{ name = "CA_MOVE", argsOut = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte }, argsIn = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte } };
			// When Parse is given command 14, the leading Int becomes the locId used in the map
			// cells' log requests.
			Commands[14] = new CommandsStruct{ name = "CA_LOCID_MAP_GET", argsOut = new FlashArray(null) { CommandDataType.Int }, argsIn = new FlashArray(null) { CommandDataType.Int, CommandDataType.MapGetMapCells } };
			Commands[15] = new CommandsStruct{ name = "CA_LOCID_GET_NPC_INFO", argsOut = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte }, argsIn = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Int, CommandDataType.String, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Int } };
			Commands[16] = new CommandsStruct{ name = "CA_LOCID_GET_CLIENT_IDS", argsOut = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Int, CommandDataType.Short, CommandDataType.Short }, argsIn = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Int, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short, new FlashArray(null) { CommandDataType.Int } } };
			Commands[17] = new CommandsStruct{ name = "CA_LOCID_GET_CLIENT_INFO", argsOut = new FlashArray(null) { CommandDataType.Int, new FlashArray(null) { CommandDataType.Int } }, argsIn = new FlashArray(null) { new FlashArray(null) { CommandDataType.Int, CommandDataType.String, CommandDataType.Short, CommandDataType.Short, CommandDataType.Short } } };
			Commands[18] = new CommandsStruct{ name = "CA_HANDSHAKE_SPECTATOR", argsOut = new FlashArray(null) { CommandDataType.Int }, argsIn = new FlashArray(null) };
			Commands[19] = new CommandsStruct{ name = "CA_CHANGE_LOCATION", argsOut = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte }, argsIn = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte } };
			// Event ids form their own table and may reuse command numbers: 5, 6, 7 and 8 exist in
			// both. CE_MAP_UPDATE uses the same cell layout as the map commands.
			Events[4] = new EventsStruct{ name = "CE_MAP_UPDATE", args = new FlashArray(null) { CommandDataType.Int, CommandDataType.MapGetMapCells } };
			Events[5] = new EventsStruct{ name = "CE_STATUS", args = new FlashArray(null) { CommandDataType.Int, CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Short } };
			Events[6] = new EventsStruct{ name = "CE_RELOAD", args = new FlashArray(null) };
			Events[7] = new EventsStruct{ name = "CE_RECONNECT", args = new FlashArray(null) };
			Events[8] = new EventsStruct{ name = "CE_ON_MOVE", args = new FlashArray(null) { CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Byte, CommandDataType.Short } };
			// Must run after Commands and Events are filled; both command and event names are
			// cached.
			createIdsCache();
		}

		/// <summary>
		/// Stores each id as a boxed short. If two entries share a name, the later one overwrites
		/// the earlier, and an id outside the short range makes Convert.ToInt16 throw an
		/// OverflowException.
		/// </summary>
		private static void createIdsCache()
		{
			List<KeyValuePair<object, object>> list = Commands.ToList();
			foreach (KeyValuePair<object, object> item in list)
			{
				string name = ((CommandsStruct)item.Value).name;
				short value = Convert.ToInt16(item.Key);
				CommandIds[name] = value;
			}
			foreach (KeyValuePair<object, object> eventItem in Events.ToList())
			{
				string eventName = ((EventsStruct)eventItem.Value).name;
				short eventValue = Convert.ToInt16(eventItem.Key);
				EventIds[eventName] = eventValue;
			}
		}

		/// <summary>
		/// Unboxes the stored struct, so id must be one of the command ids registered in the static
		/// constructor.
		/// </summary>
		public static CommandsStruct GetCommandInfo(int id)
		{
			return (CommandsStruct)Commands[id];
		}

		/// <summary>
		/// The cache holds boxed shorts, so this unboxing cast matches. name must be a registered
		/// command name.
		/// </summary>
		public static short GetCommandId(string name)
		{
			return (short)CommandIds[name];
		}

		/// <summary>
		/// Returns the boxed short as an object, so callers must unbox it as short.
		/// </summary>
		public static object GetEventId(string name)
		{
			// The reverse map holds only names from Events.
			return EventIds[name];
		}

		/// <summary>
		/// id must be one of the registered event ids, 4 to 8.
		/// </summary>
		public static EventsStruct GetEventInfo(int id)
		{
			return (EventsStruct)Events[id];
		}
	}
}
