/*
 * Parsed reply to a change-location command, holding its status, the target location and a cell
 * within it.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped
{
    public struct CommandChangeLocation
    {
        public LocationsProtocol.CommandStatuses Status { get; set; }

        public int      LocationId     { get; set; }
        public Vector2Int CellInLocation { get; set; }
    }
}
