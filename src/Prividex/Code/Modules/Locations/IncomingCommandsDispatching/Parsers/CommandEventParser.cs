using System.IO;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData;
using static Prividex.Code.Modules.Locations.Commons.LocationsProtocol;

namespace Prividex.Code.Modules.Locations.IncomingCommandsDispatching.Parsers {
    internal static class CommandEventParser {
        internal static CommandEvent Parse(byte[] bytes) {
            return CommandParserBase.Go(bytes, ProcessBytes);
        }

        /// <summary>
        /// A 2-byte event id. A map update carries the 4-byte location id and the cells as a map
        /// does; a reload carries nothing; other events get no data.
        /// </summary>
        private static CommandEvent ProcessBytes(BinaryReader reader, MemoryStream stream) {
            var result = new CommandEvent {
                EventId = (EventIds) reader.ReadInt16()
            };

            switch (result.EventId) {
                case EventIds.MapUpdate:
                    var data = new MapUpdateEventData { LocationId = reader.ReadInt32() };
                    CommandGetLocationMapParser.ReadCells(reader, data.Cells);
                    result.EventData = data;
                    break;
                case EventIds.CeReload:
                    result.EventData = new CeReloadEventData();
                    break;
            }

            return result;
        }
    }
}
