/*
 * Pairs one cell's data with a callback that takes a bool result.
 */
using System;
using Prividex.Code.Modules.Locations.Commons.IncomingCommandsTyped.InnerData;

namespace Prividex.Code.Modules.Locations.Commons
{
    public struct LocationsCellInfoContext
    {
        public CellData       CellData           { get; set; }
        public Action<bool>   GoToCellCallback   { get; set; }
    }
}
