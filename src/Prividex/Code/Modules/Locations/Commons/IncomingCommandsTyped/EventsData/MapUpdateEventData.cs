/*
 * Event payload listing cells for one location. Cells is get-only and starts empty, so it is
 * filled in place.
 */
using System.Collections.Generic;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;

namespace Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.EventsData
{

    public class MapUpdateEventData : AbstractEventData
    {
        public int LocationId { get; set; }

        public List<CellData> Cells { get; } = new List<CellData>();
    }

}
