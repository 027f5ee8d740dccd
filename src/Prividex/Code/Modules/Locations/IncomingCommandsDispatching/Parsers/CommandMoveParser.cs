/*
 * Decodes a move reply into a CommandMove: a little-endian 16-bit status cast to CommandStatuses
 * and, on success, the target cell, all read through CommandParserBase.Go.
 */
using System.IO;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal static class CommandMoveParser {
        internal static CommandMove Parse(byte[] bytes) {
            return CommandParserBase.Go(bytes, ProcessBytes);
        }

        private static CommandMove ProcessBytes(BinaryReader reader, MemoryStream stream) {
            var result = new CommandMove {
                Status = (CommandStatuses) reader.ReadInt16()
            };

            // The two cell bytes are read only for Success; other statuses carry just the 2-byte
            // status.
            if (result.Status == CommandStatuses.Success) {
                // C# evaluates arguments left to right, so the first byte is x and the second y,
                // each 0 to 255.
                result.CellInLocation = new Vector2Int(reader.ReadByte(), reader.ReadByte());
            }

            return result;
        }
    }
}
