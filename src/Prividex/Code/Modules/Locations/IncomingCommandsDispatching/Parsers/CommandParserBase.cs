/*
 * Shared helper that wraps a payload in a MemoryStream and BinaryReader, runs a command-specific
 * processor over them, then disposes both.
 */
using System.IO;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal class CommandParserBase {
        public delegate T ProcessorDelegate<T>(BinaryReader reader, MemoryStream stream);

        public static T Go<T>(byte[] bytes, ProcessorDelegate<T> processor) {
            var stream = new MemoryStream(bytes);
            var reader = new BinaryReader(stream);
            // The processor starts reading at offset 0 of the payload.
            var result = processor(reader, stream);
            reader.Dispose();
            stream.Dispose();
            return result;
        }
    }
}
