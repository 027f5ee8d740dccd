/*
 * Decodes a ten-byte status payload into a CommandStatus: location id, cell and action timeout,
 * read in sequence through CommandParserBase.Go.
 */
using System.IO;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal static class CommandStatusParser {
        internal static CommandStatus Parse(byte[] bytes) {
            return CommandParserBase.Go(bytes, ProcessBytes);
        }

        private static CommandStatus ProcessBytes(BinaryReader reader, MemoryStream stream) {
            // The leading 2 bytes are skipped, and initializer members are evaluated in written
            // order, which matches the 4+1+1+2 byte layout that follows.
            reader.ReadInt16();
            var result = new CommandStatus {
                LocationId = reader.ReadInt32(),
                CellInLocation = new Vector2Int(reader.ReadByte(), reader.ReadByte()),
                ActionTimeout = reader.ReadInt16()
            };

            return result;
        }
    }
}
