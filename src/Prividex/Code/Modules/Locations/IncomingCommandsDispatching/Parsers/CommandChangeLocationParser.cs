using System.IO;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using UnityEngine;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal static class CommandChangeLocationParser {
        internal static CommandChangeLocation Parse(byte[] bytes) {
            return CommandParserBase.Go(bytes, ProcessBytes);
        }

        /// <summary>
        /// A 2-byte status; on success the 4-byte location id, then the X and Y bytes of the cell.
        /// </summary>
        private static CommandChangeLocation ProcessBytes(BinaryReader reader, MemoryStream stream) {
            var result = new CommandChangeLocation {
                Status = (CommandStatuses) reader.ReadInt16()
            };

            if (result.Status == CommandStatuses.Success) {
                result.LocationId = reader.ReadInt32();
                result.CellInLocation = new Vector2Int(reader.ReadByte(), reader.ReadByte());
            }

            return result;
        }
    }
}
