using System.Collections.Generic;
using System.IO;
using System.Text;
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;
using UnityEngine;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal static class CommandGetLocationMapParser {
        internal static CommandGetLocationMap Parse(byte[] bytes) {
            return CommandParserBase.Go(bytes, ProcessBytes);
        }

        /// <summary>
        /// A 2-byte status; on success a 4-byte location id and the cells follow.
        /// </summary>
        private static CommandGetLocationMap ProcessBytes(BinaryReader reader, MemoryStream stream) {
            var result = new CommandGetLocationMap {
                Status = (CommandStatuses) reader.ReadInt16()
            };

            if (result.Status == CommandStatuses.Success) {
                result.LocationId = reader.ReadInt32();
                ReadCells(reader, result.Cells);
            }

            return result;
        }

        /// <summary>
        /// A 2-byte cell count, then per cell its X and Y bytes, its status byte, a client count byte
        /// and the clients: status byte, 4-byte id, 2-byte name length and UTF-8 name, 4-byte
        /// articule id, then race, level and gender bytes.
        /// </summary>
        internal static void ReadCells(BinaryReader reader, List<CellData> cells) {
            var cellsCount = reader.ReadUInt16();
            for (var i = 0; i < cellsCount; i++) {
                var cell = new CellData {
                    CellInLocation = new Vector2Int(reader.ReadByte(), reader.ReadByte()),
                    Status = (CellStatuses) reader.ReadByte()
                };
                var clientsCount = reader.ReadByte();
                for (var j = 0; j < clientsCount; j++) {
                    cell.Clients.Add(new ClientData {
                        Status = (ClientStatuses) reader.ReadByte(),
                        Id = reader.ReadInt32(),
                        Name = Encoding.UTF8.GetString(reader.ReadBytes(reader.ReadUInt16())),
                        ArticuleId = reader.ReadInt32(),
                        Race = (Races) reader.ReadByte(),
                        Level = reader.ReadByte(),
                        Gender = reader.ReadByte()
                    });
                }
                cells.Add(cell);
            }
        }
    }
}
