/*
 * Decodes a binary server message into a FlashArray by walking a schema of CommandDataType entries
 * and reading one value per entry, in order, from the shared stream. Parse recurses into nested
 * schemas for counted groups and hands map-cell blocks to parseMapGetMapCells, passing it the
 * location id read earlier in the same message. Each read advances the stream, so the schema order
 * must match the byte order exactly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlashSubstitutes.flash.utils;
using FlashSubstitutes;
using FlashSubstitutes.flash.net;

namespace VelroLix.FlashRewrittenClassStructure.net
{
    public class CommandDataParser
    {
		/// <summary>
		/// Only command 14 makes Int fields set locId for a later MapGetMapCells entry. Nested
		/// calls pass no command, so their locId stays 0.
		/// </summary>
		public static FlashArray Parse(FlashByteArray data, FlashArray argsInfo, int command = 0)
		{
			FlashArray flashArray = new FlashArray(null);
			int locId = 0;
			for (int i = 0; i < argsInfo.Length; i++)
			{
				if (argsInfo[i] is object[])
				{
					// A nested schema is a counted group. A signed short gives the repeat count,
					// so a count of zero or a negative count adds an empty array.
					short elementCount = data.ReadShort();
					List<object> arr = new List<object>();
					for (int j = 0; j < elementCount; j++)
					{
						// Groups with several fields stay as separate arrays. A one-field group is
						// flattened, so schema {Int} with count 3 yields [a, b, c] rather than
						// [[a], [b], [c]].
						if (((object[])argsInfo[i]).Length > 1)
						{
							arr.Add(Parse(data, (FlashArray)argsInfo[i]));
						}
						else
						{
							arr.AddRange(Parse(data, (FlashArray)argsInfo[i]));
						}
					}
					flashArray.Add(arr.ToArray());
				}
				else
				{
					switch ((CommandDataType)argsInfo[i])
					{
						case CommandDataType.Byte:
							flashArray.Add(data.ReadUnsignedByte());
							break;
						case CommandDataType.Short:
							flashArray.Add(data.ReadShort());
							break;
						case CommandDataType.Int:
							if (command == 14)
							{
								locId = data.ReadInt();
								flashArray.Add(locId);
							}
							else
							{
								flashArray.Add(data.ReadInt());
							}
							break;
						case CommandDataType.Uint:
							flashArray.Add(data.ReadUnsignedInt());
							break;
						case CommandDataType.String:
							flashArray.Add(data.ReadUTF());
							break;
						case CommandDataType.MapGetMapCells:
							flashArray.Add(parseMapGetMapCells(data, locId));
							break;
						// An unknown type reads no bytes and adds no value.
						default:
							TMLogger.instance.error(string.Format("ServerCommandEvent.parseData: unknown data type: {0}", argsInfo[i]));
							break;
					}
				}
			}
			return flashArray;
		}

		private static object[] parseMapGetMapCells(FlashByteArray data, int locId)
		{
			int cellIndex = 0;
			List<object> list = new List<object>();
			// Each cell is X, Y and status bytes, followed by a short client count and that many
			// client records.
			short cellCount = data.ReadShort();
			while (cellIndex < cellCount)
			{
				MapCellInfo mapCellInfo = new MapCellInfo();
				mapCellInfo.X = data.ReadUnsignedByte();
				mapCellInfo.Y = data.ReadUnsignedByte();
				mapCellInfo.Status = (MapCellStatus)data.ReadUnsignedByte();
				short clientCount = data.ReadShort();
				FlashVector<MapClientInfo> flashVector = new FlashVector<MapClientInfo>(null);
				try
				{
					int clientIndex = 0;
					while (clientIndex < clientCount)
					{
						byte status = data.ReadUnsignedByte();
						int id = data.ReadInt();
						string name = data.ReadUTF();
						int art = data.ReadInt();
						byte race = data.ReadUnsignedByte();
						byte level = data.ReadUnsignedByte();
						byte gender = data.ReadUnsignedByte();
						MapClientInfo element = new MapClientInfo(status, id, name, art, race, level, gender);
						flashVector.Push(element);
						clientIndex++;
					}
				}
				catch (Exception)
				{
					FlashURLRequest request = new FlashURLRequest(string.Format("/xml/loc_logs.php?loc_id={0}&loc_x={1}&loc_y={2}", locId, mapCellInfo.X, mapCellInfo.Y));
					FlashURLLoader flashURLLoader = new FlashURLLoader();
					flashURLLoader.IoError += delegate
					{
					};
					flashURLLoader.SecurityError += delegate
					{
					};
					try
					{
						flashURLLoader.Load(request);
					}
					catch (Exception)
					{
					}
				}
				mapCellInfo.Clients = flashVector;
				list.Add(mapCellInfo);
				cellIndex++;
			}
			return list.ToArray();
		}
	}
}
