/*
 * Describes one object placed in a location: identifiers, world position and depth, rendering
 * layer, razmap kind, size, pivot, animation settings and a list of access cells. It also carries
 * several fields named Obsolete. Compare decides whether two descriptions match on a chosen subset
 * of these fields.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Prividex.Code.Modules.Locations.Commons
{
    public class LocationsObjectData
    {
        /// <summary>
        /// Stored on the object as RazmapType and included in Compare.
        /// </summary>
        public enum RazmapTypes
        {
            NotRazmap = 0,
            NewRazmap = 1,
            LegacyRazmap = 2
        }

        public int                               LocationId           { get; set; }
        public int                               Id                   { get; set; }
        public int                               TypeId               { get; set; }
        public int                               ActionId             { get; set; }
        public Vector2Int                        WorldRelativePosition  { get; set; }
        /// <summary>
        /// Not part of Compare, so two objects that differ only in this depth compare equal.
        /// </summary>
        public float                             WorldRelativeZ         { get; set; }
        public LocationsProtocol.RenderingLayers Layer                { get; set; }
        public RazmapTypes                       RazmapType           { get; set; }
        public bool                              IsConsideredAnimation { get; set; }
        public List<Vector2Int>                 AccessCells          { get; set; }
        public int                               Width                { get; set; }
        public int                               Height               { get; set; }

        public string ObsoleteTitle           { get; set; }
        public string ObsoleteDescription     { get; set; }
        public string ObsoleteIconUrl         { get; set; }
        public byte   ObsoleteRepeatDelayMin  { get; set; }
        public byte   ObsoleteRepeatDelayMax  { get; set; }
        public byte   ObsoleteInitDelayMin    { get; set; }
        public byte   ObsoleteInitDelayMax    { get; set; }
        public int    ObsoleteRotation        { get; set; }
        public int    ActionIconId         { get; set; }
        public uint   ObsoleteLinkObjectId    { get; set; }
        public byte   ObsoleteLinkObjectAction { get; set; }
        public bool   ObsoleteAllowHide       { get; set; }
        public sbyte  ObsoleteRaceId          { get; set; }

        public bool AlwaysShowAnimation { get; set; }

        public Vector2Int PivotOffset { get; set; }

        public int Fps { get; set; }

        /// <summary>
        /// Compares Id, TypeId, ActionId, position, layer, razmap type, both animation flags,
        /// access cells, size, action icon and pivot. LocationId, WorldRelativeZ, Fps and the
        /// Obsolete fields are ignored. AccessCells is matched with SequenceEqual, so the same
        /// cells in another order differ, and a null list on either side throws
        /// ArgumentNullException.
        /// </summary>
        public bool Compare(LocationsObjectData data)
        {
            return
                Id == data.Id &&
                TypeId == data.TypeId &&
                ActionId == data.ActionId &&
                WorldRelativePosition == data.WorldRelativePosition &&
                Layer == data.Layer &&
                RazmapType == data.RazmapType &&
                IsConsideredAnimation == data.IsConsideredAnimation &&
                AccessCells.SequenceEqual(data.AccessCells) &&
                Width == data.Width &&
                Height == data.Height &&
                ActionIconId == data.ActionIconId &&
                AlwaysShowAnimation == data.AlwaysShowAnimation &&
                PivotOffset == data.PivotOffset;
        }
    }
}
