/*
 * Numeric codes for the locations protocol: command names and statuses, client and cell statuses,
 * rendering layers and event ids, plus the lengths of the sequence id and command id fields.
 */
namespace Prividex.Code.Modules.Locations.Commons
{

    public static class LocationsProtocol
    {
        public enum CommandNames : short
        {
            Handshake = 0x1,
            Noop = 0x2,
            Event = 0x4,
            MapGet = 0x5,
            Info = 0x6,
            Status = 0x7,
            MapInfo = 0x8,
            GetNpcInfo = 0x9,
            GetClientIds = 0xA,
            GetClientInfo = 0xB,
            Move = 0xC,
            GetLocationMap = 0xE,
            ChangeLocation = 0x13
        }

        public enum CommandStatuses : short
        {
            Invalid            = 0,
            Success            = 1,
            Failed             = 2,
            WrongParam         = 3,
            AlreadyExists      = 4,
            Expired            = 5,
            NotFound           = 6,
            NotReady           = 7,
            WrongState         = 8,
            Pending            = 9,
            PendingEnd         = 10,
            /// <summary>
            /// ExtendedError is 16384, a single high bit far above the sequential codes 0 to 10.
            /// </summary>
            ExtendedError      = 1 << 14
        }

        public enum ClientStatuses : byte
        {
            Overwrite = 0,
            Add       = 1,
            Delete    = 2
        }

        public enum CellStatuses : byte
        {
            Empty  = 0,
            Client = 1,
            Fight  = 2,
            Locked = 3
        }

        /// <summary>
        /// The numbers do not follow declaration order: AboveActors is 2 and Actors is 3.
        /// LocationsLayersMapping maps each member directly, so these numbers do not choose the
        /// sorting layer.
        /// </summary>
        public enum RenderingLayers : byte
        {
            Bottom      = 0,
            BelowActors = 1,
            Actors      = 3,
            AboveActors = 2,
            Top         = 4
        }

        public enum EventIds : short
        {
            MapUpdate = 0x4,
            CeReload = 0x6
        }

        public const int SeqId = 0x00000000;
        /// <summary>
        /// The lengths 4 and 2 match the byte sizes of an int and a short, which are the types of
        /// SeqId and CommandNames.
        /// </summary>
        public const int SeqIdLength = 4;
        public const int CommandIdLength = 2;
    }

}
