/*
 * Bit flags describing a cell's passability. Values combine: for example, SurfacePassable | Safe
 * is 3, and Nothing is 0.
 */
using System;

namespace Prividex.Code.Modules.Locations.Commons
{

    [Flags]
    public enum Passability : byte
    {
        Nothing          = 0,
        SurfacePassable  = 1 << 0,
        Safe             = 1 << 1,
        ContainsEnemyEntity = 1 << 2,
        Invalid          = 1 << 3,
        RacePassable     = 1 << 4,
        LevelPassable    = 1 << 5,
        Locked           = 1 << 6
    }

}
