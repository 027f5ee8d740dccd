/*
 * Parsed location map reply with a status, a location id and cells. Cells is get-only and starts
 * empty, so it is filled in place and never replaced.
 */
using System.Collections.Generic;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped
{

    public class CommandGetLocationMap
    {
        public LocationsProtocol.CommandStatuses Status     { get; set; }
        public int                               LocationId { get; set; }

        public List<CellData> Cells { get; } = new List<CellData>();
    }

}
