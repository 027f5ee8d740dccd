using System;

namespace VelroLix
{
    /// <summary>
    /// A cell's ground, a flag each, so a mask of traversable surfaces can be tested with &amp;; a map's surface byte
    /// 1 is UnBlocked, 128 NotANeutralZone, 129 NeutralZone, any other Blocked.
    /// </summary>
    [Flags]
    public enum CellSurfaceType
    {
        Nothing = 0,
        Blocked = 1,
        UnBlocked = 2,
        NotANeutralZone = 4,
        NeutralZone = 8,
        Everything = Blocked | UnBlocked | NotANeutralZone | NeutralZone,
    }

    /// <summary>Which race may step on a cell (the map's behaviour byte): any, humans or dwarves.</summary>
    public enum CellRaceType : byte
    {
        Common,
        Human,
        Dwarf,
    }
}
