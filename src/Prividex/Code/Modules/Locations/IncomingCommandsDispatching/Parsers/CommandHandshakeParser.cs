/*
 * Turns a handshake reply payload into a CommandHandshake by reading one little-endian 16-bit
 * value through the shared stream helper.
 */
using System.IO;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal static class CommandHandshakeParser {
        internal static CommandHandshake Parse(byte[] bytes) {
            return CommandParserBase.Go(bytes, ProcessBytes);
        }

        private static CommandHandshake ProcessBytes(BinaryReader reader, MemoryStream stream) {
            // Only exactly 1 counts as success; 0 or any other value gives false.
            var result = new CommandHandshake {
                IsSuccess = reader.ReadInt16() == 1 //1 success 0 failure
            };

            return result;
        }
    }
}
