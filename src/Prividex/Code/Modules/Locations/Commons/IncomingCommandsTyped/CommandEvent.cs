/*
 * Parsed server event. EventData is typed as the abstract base, so its concrete subclass must be
 * type-tested before use.
 */
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped
{

    public class CommandEvent
    {
        public LocationsProtocol.EventIds      EventId   { get; set; }
        public AbstractEventData EventData { get; set; }
    }

}
