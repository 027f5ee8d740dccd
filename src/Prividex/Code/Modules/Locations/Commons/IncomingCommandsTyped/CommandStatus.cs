/*
 * Parsed status reply holding a location id, a cell within that location and an action timeout.
 */
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped
{

    public struct CommandStatus
    {
        public int      LocationId     { get; set; }
        public Vector2Int CellInLocation { get; set; }
        public short    ActionTimeout  { get; set; }
    }

}
