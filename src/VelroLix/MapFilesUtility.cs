/*
 * Parse registers one instance of each block definition with a LocationDataParser and runs it over
 * the file's bytes. It then reads each block's filled data back into a MapFileParsingResult,
 * turning Flash-side types into the map's structs. A block whose data stays null leaves its list
 * empty, and a failed parse throws and returns nothing. Static objects go through toMapObject and
 * land either in Animations or in Objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FlashSubstitutes.flash.utils;
using UnityEngine;
using VelroLix.FlashRewrittenClassStructure.locations.data;
using VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions;
using VelroLix.FlashRewrittenClassStructure.locations.statics;

namespace VelroLix
{
    /// <summary>What a location's .map file holds, as the map's own structures.</summary>
    public class MapFileParsingResult
    {
        public DateTime BuildDate;
        public List<CellSurfaceType> Surface = new List<CellSurfaceType>();
        public List<CellRaceType> Behaviour = new List<CellRaceType>();
        public List<MapTransitionsStruct> Transitions = new List<MapTransitionsStruct>();
        public List<int> Neighbours = new List<int>();
        public List<MapObjectsStruct> Objects = new List<MapObjectsStruct>();
        public List<MapObjectsStruct> Animations = new List<MapObjectsStruct>();
    }

    /// <summary>
    /// Reads a location's zipped .map file through the Flash client's block parser (LocationDataParser with its
    /// block definitions and the static objects' blocks).
    /// </summary>
    public static class MapFilesUtility
    {
        public static MapFileParsingResult Parse(byte[] mapBin, int locationId)
        {
            // The blocks are kept in locals because parsing fills them and their data is read back
            // below.
            var buildTime = new DataBlockBuildTime();
            var surface = new DataBlockSurface();
            var behaviour = new DataBlockBehavior();
            var transitions = new DataBlockTransitions();
            var neighbours = new DataBlockNeighbours();
            // The static objects manager is built for this location id and supplies the objects
            // and animations blocks registered below; its Items are read after parsing.
            var statics = new StaticObjectsManager(locationId, new StaticObjectTypesManager(locationId));

            var parser = new LocationDataParser();
            parser.AddDataBlock(buildTime);
            parser.AddDataBlock(surface);
            parser.AddDataBlock(behaviour);
            parser.AddDataBlock(transitions);
            parser.AddDataBlock(neighbours);
            parser.AddDataBlock(new DataBlockFlags());
            parser.AddDataBlock(statics.StaticObjectsManagerObjectsBlock);
            parser.AddDataBlock(statics.StaticObjectsManagerAnimationsBlock);
            // On failure the caller gets an ApplicationException naming the location, and no
            // partial result is returned.
            if (!parser.ParseData(new FlashByteArray(mapBin)))
                throw new ApplicationException($"MapFilesUtility.Parse: the map of location {locationId} can't be parsed");

            var result = new MapFileParsingResult { BuildDate = buildTime.Date };
            // Each surface byte maps to one cell type: 1 gives UnBlocked, 128 NotANeutralZone, 129
            // NeutralZone, and any other value, such as 0 or 2, gives Blocked.
            if (surface.SurfaceData != null)
                foreach (byte value in surface.SurfaceData)
                    result.Surface.Add(value == 1 ? CellSurfaceType.UnBlocked : value == 128 ? CellSurfaceType.NotANeutralZone : value == 129 ? CellSurfaceType.NeutralZone : CellSurfaceType.Blocked);
            // Behaviour bytes are cast straight to CellRaceType with no range check, so a byte
            // with no named member is kept as its number.
            if (behaviour.SurfaceData != null)
                foreach (byte value in behaviour.SurfaceData)
                    result.Behaviour.Add((CellRaceType) value);
            // Each TransitionStruct is copied field by field into a MapTransitionsStruct, keeping
            // its id, source cell, destination location and destination cell.
            if (transitions.LoadedTransitionsData != null)
                foreach (TransitionStruct t in transitions.LoadedTransitionsData)
                    result.Transitions.Add(new MapTransitionsStruct(t.Id, t.X, t.Y, t.DestLocationId, t.DestX, t.DestY));
            if (neighbours.Neighbours != null)
                result.Neighbours.AddRange(neighbours.Neighbours.Select(n => (int) n));
            // Every static object ends up in exactly one list, chosen by its IsAnimation flag.
            foreach (StaticObjectInfo info in statics.Items)
                (info.IsAnimation ? result.Animations : result.Objects).Add(toMapObject(info, locationId));
            return result;
        }

        /// <summary>
        /// Copies a static object into a MapObjectsStruct, taking the type's fields into a new
        /// MapObjectTypeStruct and stamping the given location id.
        /// </summary>
        private static MapObjectsStruct toMapObject(StaticObjectInfo info, int locationId)
        {
            // Access zone keys become strings, used both as the dictionary key and as the pair's
            // own key; if two keys print the same, the later one overwrites the earlier.
            var accessZone = new Dictionary<string, AccessZonePair>();
            foreach (var key in info.AccessZone.Keys)
                accessZone[key.ToString()] = new AccessZonePair(key.ToString(), (Vector2Int) info.AccessZone[key]);
            return new MapObjectsStruct
            {
                Id = info.Id,
                Type = new MapObjectTypeStruct(info.Type.Id, info.Type.Name, info.Type.HitAreaUrlBase, info.Type.IconUrl, info.Type.Title, info.Type.Description, info.Type.Reload, info.Type.NoQuest),
                LocationId = locationId,
                X = info.X,
                Y = info.Y,
                Width = (int) info.Width,
                Height = (int) info.Height,
                Rotation = (int) info.Rotation,
                Name = info.Name,
                Description = info.Description,
                ActionId = info.ActionId,
                AlwaysShowAnimation = info.AlwaysShowAnimation,
                AccessType = (MapObjectAccessType) info.AccessType,
                AccessZone = accessZone,
                LayerId = info.LayerId,
                RepeatDelayMin = info.RepeatDelayMin,
                RepeatDelayMax = info.RepeatDelayMax,
                InitDelayMin = info.InitDelayMin,
                InitDelayMax = info.InitDelayMax,
                PathIconId = info.PathIconId,
                LinkObjectId = info.LinkObjectId,
                LinkObjectAction = info.LinkObjectAction,
                AllowHide = info.AllowHide,
                RaceId = info.RaceId,
            };
        }
    }
}
