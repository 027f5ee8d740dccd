/*
 * Parsed move reply holding a command status and a cell inside the location.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped
{
    public struct CommandMove
    {
        public LocationsProtocol.CommandStatuses Status { get; set; }

        public Vector2Int CellInLocation { get; set; }
    }
}
