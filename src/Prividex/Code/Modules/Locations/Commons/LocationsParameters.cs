/*
 * Settings for connecting to the locations server: a host with a binary port, plus a WebSocket
 * port and protocol. It also holds the user id, AuthId, ActorArticuleId, gender and race.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Modules.Locations.Commons
{
    public struct LocationsParameters
    {
        public string ProtocolWebSocket { get; set; }

        public string Host            { get; set; }
        public int    PortBinary      { get; set; }
        public int    PortWebSocket   { get; set; }
        public int    UserId          { get; set; }
        public uint   AuthId          { get; set; }
        public int    ActorArticuleId { get; set; }
        public int    Gender          { get; set; }
        public Races  Race            { get; set; }
    }
}
