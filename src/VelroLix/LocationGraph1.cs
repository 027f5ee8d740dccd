/*
 * Keeps a graph of map locations, each with a grid of hexagonal cells, and indexes the same Cell
 * objects three ways: by location and local coordinate, by global coordinate, and by instance.
 * Every lookup therefore returns one shared cell. A location must be registered before objects,
 * animations, transitions, neighbours, bins, races or surfaces can be attached to it, and the
 * Register calls change cells in place. Packing turns one location into length-prefixed blocks and
 * publishes the bytes on Bins. UpdateDirty reports dirty location ids on DirtyLocations, and the
 * FindPath methods run A* over the global-coordinate index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VelroLix.FlashRewrittenClassStructure.locations.data;
using UnityEngine;
using UniRx;

namespace VelroLix
{
    /// <summary>
    /// The five dictionaries below must stay in step. RegisterLocation fills them together, and
    /// UnregisterAllLocationsExcept removes a location's entries from each of them.
    /// </summary>
    [Serializable]
    public class LocationGraph1
    {
        /// <summary>
        /// The same Cell instance is stored in the per-location map, the global-coordinate map and
        /// the cell-to-coordinate map, so a field changed through any one lookup is seen through
        /// the others.
        /// </summary>
        [Serializable]
        public class Cell : ICloneable<Cell>
        {
            /// <summary>
            /// Read by UpdateDirty, where one dirty cell is enough to report its whole location as
            /// dirty.
            /// </summary>
            public bool IsDirty;
            /// <summary>
            /// Row-major position inside its location, set by RegisterLocation as
            /// HexagonsPerLocationX * localY + localX.
            /// </summary>
            public int Index;
            public int LocationId;
            /// <summary>
            /// Together with LocationId this feeds GetHashCode, so neither may change while the
            /// cell is a key in the cell-to-coordinate dictionary, or lookups for that cell will
            /// miss.
            /// </summary>
            public Vector2Int GlobalCoordinates;
            /// <summary>
            /// Key in the per-location map; cells created by RegisterLocation have x from 0 to 12
            /// and y from 0 to 9.
            /// </summary>
            public Vector2Int LocalCoordinates;
            /// <summary>
            /// Read by writeSurface and by the path searches, which test it as a flag set against
            /// traversableMask.
            /// </summary>
            public CellSurfaceType SurfaceType;
            /// <summary>
            /// Written by RegisterRace, packed one byte per cell by writeBehaviour, and checked by
            /// the race-aware path searches.
            /// </summary>
            public CellRaceType Race;
            /// <summary>
            /// Starts null from the constructor and is set through RegisterCellTransition.
            /// </summary>
            public MapTransitionsStruct TransitionInfo;

            public bool Battle;

            /// <summary>
            /// Race, IsDirty and Battle keep their defaults. RegisterLocation passes Blocked as the
            /// surface, and Clone passes the source cell's surface.
            /// </summary>
            public Cell(int index, int locationId, Vector2Int globalCoordinates, Vector2Int localCoordinates, CellSurfaceType type)
            {
                Index = index;
                LocationId = locationId;
                GlobalCoordinates = globalCoordinates;
                LocalCoordinates = localCoordinates;
                SurfaceType = type;
                TransitionInfo = null;
            }

            /// <summary>
            /// The copy carries only the constructor arguments, so IsDirty, Race, TransitionInfo
            /// and Battle return to their defaults. A clone therefore packs a different behaviour
            /// byte and can fail race checks the original passes.
            /// </summary>
            public Cell Clone() => new Cell(Index, LocationId, GlobalCoordinates, LocalCoordinates, SurfaceType);

            /// <summary>
            /// Packs the location id and both global coordinates into one long before hashing. For
            /// example, location 7 at global (3, 2) gives 7 + 2 * 10^12 + 3 * 10^6 =
            /// 2,000,003,000,007. Only GetHashCode is overridden, so dictionaries still match cells
            /// by reference, and two cells with equal fields remain distinct keys.
            /// </summary>
            public override int GetHashCode() => (LocationId + ((long)GlobalCoordinates.y)*1_000_000_000_000 + ((long)GlobalCoordinates.x)*1_000_000).GetHashCode();

            public override string ToString() => $"(locId: {LocationId}; local: {LocalCoordinates}; world:{GlobalCoordinates})";
        }
        
        /// <summary>
        /// Declared as IObservable but created as a Subject. UpdateDirty casts it back to push
        /// (locationId, true) pairs, so assigning any other IObservable here would make that cast
        /// return null and the OnNext call throw.
        /// </summary>
        public IObservable<(int, bool)> DirtyLocations { get; private set; } = new Subject<(int, bool)>();
        
        /// <summary>
        /// Set to true by UpdateDirty when any location or cell is dirty; nothing in this class
        /// resets it.
        /// </summary>
        public bool IsDirty { get; private set; }
        /// <summary>
        /// Raised by Upload just before the packed bytes are published; nothing in this class
        /// lowers it.
        /// </summary>
        public bool IsUploading { get; private set; }
        /// <summary>
        /// A fresh value per instance, so two graphs can be told apart even when they hold the same
        /// locations.
        /// </summary>
        public readonly Guid Id = Guid.NewGuid();
        private Dictionary<int, Dictionary<Vector2Int, Cell>> _cellsByLocationId = new Dictionary<int, Dictionary<Vector2Int, Cell>>(); //cells are stored by location where they are in
        /// <summary>
        /// Filled by RegisterLocation with Add, so if two locations produce cells at the same
        /// global coordinate, registration throws.
        /// </summary>
        private Dictionary<Vector2Int, Cell> _cellsByGlobalCoordinate = new Dictionary<Vector2Int, Cell>();
        /// <summary>
        /// Reverse of the global-coordinate map. It is keyed by Cell, so it depends on
        /// Cell.GetHashCode and on reference equality.
        /// </summary>
        private Dictionary<Cell, Vector2Int> _globalCoordinatesByCells = new Dictionary<Cell, Vector2Int>();
        /// <summary>
        /// Maps a location's grid coordinate to its id; each coordinate holds at most one location,
        /// because RegisterLocation refuses a taken coordinate.
        /// </summary>
        private Dictionary<Vector2Int, int> _locationsByCoordinate = new Dictionary<Vector2Int, int>();
        /// <summary>
        /// getLocation treats an empty map as a cleared global map rather than as an error.
        /// </summary>
        private Dictionary<int, LocationInfo> _locationsById = new Dictionary<int, LocationInfo>();

        /// <summary>
        /// Carries (locationId, packed bytes) pairs produced by Upload. A UniRx Subject calls its
        /// subscribers synchronously inside OnNext.
        /// </summary>
        public UniRx.Subject<(int, byte[])> Bins = new UniRx.Subject<(int, byte[])>();

        public bool ContainsLocation(int locationId) => _locationsById.ContainsKey(locationId);
        public bool ContainsLocationAtCoordinates(Vector2Int coordinates) => _locationsByCoordinate.ContainsKey(coordinates);
        public bool ContainsCell(Cell cell) => _globalCoordinatesByCells.ContainsKey(cell);
        public bool ContainsCellGlobalCoordinates(Vector2Int coordinates) => _cellsByGlobalCoordinate.ContainsKey(coordinates);
        /// <summary>
        /// Checks the outer map first, because indexing an unknown location id would throw.
        /// </summary>
        public bool ContainsCellLocalCoordinates(int locationId, Vector2Int coordinates) => _cellsByLocationId.ContainsKey(locationId) ? _cellsByLocationId[locationId].ContainsKey(coordinates) : false;

        /// <summary>
        /// Goes through getLocation, so on an empty graph this registers the id at (0, 0) and
        /// returns that coordinate.
        /// </summary>
        public Vector2Int GetLocationCoordinates(int locationId) => getLocation(locationId).Coordinates;

        /// <summary>
        /// Uses the same getLocation fallback. An unregistered id throws ApplicationException when
        /// the graph is not empty.
        /// </summary>
        public string GetLocationName(int locationId) => getLocation(locationId).Name;

        /// <summary>
        /// Packs location 7 and publishes the bytes under id 7. packLocation runs first, so if
        /// packing throws, IsUploading stays unchanged and nothing is emitted.
        /// </summary>
        internal void Upload()
        {
            var rawData = packLocation(7);
            IsUploading = true;
            Bins.OnNext((7, rawData));
        }

        /// <summary>
        /// Builds one location record: a uint holding the byte length of all blocks, then the
        /// blocks in this fixed order. Each block starts with a uint that counts its id byte plus
        /// its payload, followed by the id byte. BitConverter writes multi-byte values in the
        /// machine's byte order.
        /// </summary>
        private byte[] packLocation(int locationId)
        {
            var subList = new List<byte>();
            // The build-time block comes first and is the only one that does not read the
            // location.
            writeBuildTime(subList);
            // Each log line shows the running length after a block, so the size of each block is
            // the difference between two lines.
            Debug.Log($"After {DataBlockId.BuildTime} = {subList.Count}");
            writeSurface(subList, locationId);
            Debug.Log($"After {DataBlockId.Surface} = {subList.Count}");
            writeObjects(subList, locationId);
            Debug.Log($"After {DataBlockId.Objects} = {subList.Count}");
            writeTransitions(subList, locationId);
            Debug.Log($"After {DataBlockId.Transitions} = {subList.Count}");
            writeFlags(subList, locationId);
            Debug.Log($"After {DataBlockId.Flags} = {subList.Count}");
            writeNeighbours(subList, locationId);
            Debug.Log($"After {DataBlockId.Neighbours} = {subList.Count}");
            writeAnimations(subList, locationId);
            Debug.Log($"After {DataBlockId.Animations} = {subList.Count}");
            writeBehaviour(subList, locationId);
            Debug.Log($"After {DataBlockId.Behaviour} = {subList.Count}");
            // The stored bin is decompressed only so its length can be logged beside the produced
            // length; the returned bytes do not depend on it.
            var loc = getLocation(locationId);
            var originalContent = loc.GetBin().Decompress(); 
            var locBytes = new List<byte>();
            // The outer prefix counts only the block bytes, not its own four bytes. For example,
            // 600 block bytes give a 604-byte array that starts with 600.
            locBytes.AddRange(BitConverter.GetBytes((uint)subList.Count));
            locBytes.AddRange(subList);
            Debug.Log($"Resuls of packing are: {originalContent.Length} (original), {locBytes.Count} (produced)");
            return locBytes.ToArray();
        }

        /// <summary>
        /// Packs the location's animations as a run of records, each preceded by its own uint byte
        /// length. The block length is that total plus one for the id byte, so with no animations
        /// the block is just the length 1 and the id.
        /// </summary>
        private void writeAnimations(List<byte> bytesList, int locationId)
        {
            var subList = new List<byte>();
            LocationInfo loc = getLocation(locationId);
            var animationsStructs = loc.GetAnimations();
            foreach (var o in animationsStructs)
            {
                var all = new List<byte>();
                all.AddRange(BitConverter.GetBytes(o.Id));
                all.AddRange(BitConverter.GetBytes(o.ActionId));
                all.AddRange(getTextBytes(o.Name));
                all.AddRange(getTextBytes(o.Description));
                // A third text field is always written empty, which encodes as a two-byte zero
                // length and no text bytes.
                all.AddRange(getTextBytes(string.Empty));
                all.AddRange(BitConverter.GetBytes(o.X));
                all.AddRange(BitConverter.GetBytes(o.Y));
                // The access-type byte decides whether zone coordinates follow; only Area writes
                // them.
                all.Add((byte) o.AccessType);
                if (o.AccessType == MapObjectAccessType.Area)
                {
                    all.Add((byte) o.AccessZone.Count);
                    foreach (var (_, zone) in o.AccessZone)
                    {
                        // Each zone coordinate is cast to a byte, keeping only its low 8 bits.
                        all.Add((byte) zone.Coords.x);
                        all.Add((byte) zone.Coords.y);
                    }
                }
                all.Add(o.LayerId);
                all.AddRange(BitConverter.GetBytes(o.Type.Id));
                all.Add(o.RepeatDelayMin);
                all.Add(o.RepeatDelayMax);
                all.Add(o.InitDelayMin);
                all.Add(o.InitDelayMax);
                all.AddRange(BitConverter.GetBytes((uint) o.Width));
                all.AddRange(BitConverter.GetBytes((uint) o.Height));
                all.AddRange(BitConverter.GetBytes((uint) o.Rotation));
                all.AddRange(BitConverter.GetBytes(o.PathIconId));
                all.AddRange(BitConverter.GetBytes(o.LinkObjectId));
                all.Add(o.LinkObjectAction);
                all.Add((byte) (o.AllowHide ? 1 : 0));
                all.Add((byte)o.RaceId);
                all.Add((byte)(o.AlwaysShowAnimation ? 1 : 0));
                // The record length is computed after every field is appended, so it always equals
                // the number of bytes that follow it.
                subList.AddRange(BitConverter.GetBytes((uint)all.Count));
                subList.AddRange(all);
            }

            bytesList.AddRange(BitConverter.GetBytes((uint)(1 + subList.Count)));
            bytesList.Add((byte) DataBlockId.Animations);
            bytesList.AddRange(subList);
        }

        /// <summary>
        /// Writes a fixed length of 33, which is the id byte plus eight four-byte values, then each
        /// neighbour id as a uint. The declared length matches the written bytes only when
        /// GetNeightbours yields exactly eight ids.
        /// </summary>
        private void writeNeighbours(List<byte> bytesList, int locationId)
        {
            bytesList.AddRange(BitConverter.GetBytes(33u));
            bytesList.Add((byte) DataBlockId.Neighbours);
            LocationInfo loc = getLocation(locationId);
            var neighbours = loc.GetNeightbours();
            foreach (var n in neighbours)
                bytesList.AddRange(BitConverter.GetBytes((uint)n));
        }

        /// <summary>
        /// Writes a fixed two-byte block: the id and a constant flag byte of 5. The locationId
        /// argument is not read.
        /// </summary>
        private void writeFlags(List<byte> bytesList, int locationId)
        {
            bytesList.AddRange(BitConverter.GetBytes(2u));
            bytesList.Add((byte) DataBlockId.Flags);
            bytesList.Add(5);
        }

        /// <summary>
        /// Uses the same record layout as writeAnimations but reads the location's objects. Each
        /// record is prefixed with its uint length, and the block length adds one for the id byte.
        /// </summary>
        private void writeObjects(List<byte> bytesList, int locationId)
        {
            var subList = new List<byte>();
            LocationInfo loc = getLocation(locationId);
            var objectsStructs = loc.GetObjects();
            foreach (var o in objectsStructs)
            {
                var all = new List<byte>();
                all.AddRange(BitConverter.GetBytes(o.Id));
                all.AddRange(BitConverter.GetBytes(o.ActionId));
                all.AddRange(getTextBytes(o.Name));
                all.AddRange(getTextBytes(o.Description));
                all.AddRange(getTextBytes(string.Empty));
                all.AddRange(BitConverter.GetBytes(o.X));
                all.AddRange(BitConverter.GetBytes(o.Y));
                all.Add((byte)o.AccessType);
                if (o.AccessType == MapObjectAccessType.Area)
                {
                    all.Add((byte) (o.AccessZone.Count*2));
                    foreach (var (_, zone) in o.AccessZone)
                    {
                        all.Add((byte) zone.Coords.x);
                        all.Add((byte) zone.Coords.y);
                    }
                }
                all.Add(o.LayerId);
                all.AddRange(BitConverter.GetBytes(o.Type.Id));
                all.Add(o.RepeatDelayMin);
                all.Add(o.RepeatDelayMax);
                all.Add(o.InitDelayMin);
                all.Add(o.InitDelayMax);
                all.AddRange(BitConverter.GetBytes((uint) o.Width));
                all.AddRange(BitConverter.GetBytes((uint) o.Height));
                all.AddRange(BitConverter.GetBytes((uint) o.Rotation));
                all.AddRange(BitConverter.GetBytes(o.PathIconId));
                all.AddRange(BitConverter.GetBytes(o.LinkObjectId));
                all.Add(o.LinkObjectAction);
                all.Add((byte) (o.AllowHide ? 1 : 0));
                all.Add((byte)o.RaceId);
                all.Add((byte)(o.AlwaysShowAnimation ? 1 : 0));
                subList.AddRange(BitConverter.GetBytes((uint)all.Count));
                subList.AddRange(all);
            }

            bytesList.AddRange(BitConverter.GetBytes((uint) (1 + subList.Count)));
            bytesList.Add((byte) DataBlockId.Objects);
            bytesList.AddRange(subList);
        }

        /// <summary>
        /// Writes length-prefixed UTF-8: a ushort byte count, then the bytes. For example, "Hut"
        /// gives a count of 3 followed by three bytes, five bytes in all. Text longer than 65535
        /// bytes keeps only the low 16 bits of its length, and a null string makes
        /// Encoding.UTF8.GetBytes throw.
        /// </summary>
        private IEnumerable<byte> getTextBytes(string text)
        {
            var subList = new List<byte>();
            var utf8bytes = System.Text.Encoding.UTF8.GetBytes(text);
            subList.AddRange(BitConverter.GetBytes((ushort)utf8bytes.Length));
            subList.AddRange(utf8bytes);
            return subList;
        }

        /// <summary>
        /// Collects transitions cell by cell in row-major order, but only when the location reports
        /// them as registered. Otherwise the block holds just the id and a zero count. The block
        /// length counts the id byte, the count byte and the payload.
        /// </summary>
        private void writeTransitions(List<byte> bytesList, int locationId)
        {
            LocationInfo loc = getLocation(locationId);
            int transitionsCount = 0;
            var subList = new List<byte>();
            if (loc.TransitionsAreRegistered())
            {
                for (int i = 0; i < GlobalMapSettings.HexagonsPerLocationX * GlobalMapSettings.HexagonsPerLocationY; i++)
                {
                    // i / HexagonsPerLocationX is already an integer division, so row and col
                    // split the flat index row-major. With HexagonsPerLocationX = w, i = 2w + 5
                    // gives row 2, column 5.
                    var row = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
                    var col = i % GlobalMapSettings.HexagonsPerLocationX;

                    if (loc.ContainsTransition(col, row))
                    {
                        var ts = loc.GetTransitions(col, row);
                        foreach (var t in ts)
                        {
                            // Each entry holds the id byte, x and y cut to bytes, the destination
                            // location id at the width of its own type, then the destination x and
                            // y bytes.
                            subList.Add(t.Id);
                            subList.Add((byte)t.X);
                            subList.Add((byte)t.Y);
                            subList.AddRange(BitConverter.GetBytes(t.DestinationLocId));
                            subList.Add(t.DestinationLocX);
                            subList.Add(t.DestinationLocY);
                            transitionsCount++;
                        }
                    }
                }
            }

            bytesList.AddRange(BitConverter.GetBytes((uint) (1 + 1 + subList.Count)));
            bytesList.Add((byte) DataBlockId.Transitions);
            // The count is a single byte, so it holds the number of transitions modulo 256.
            bytesList.Add((byte) transitionsCount);
            bytesList.AddRange(subList);
        }

        /// <summary>
        /// Writes one race byte per cell in row-major order after a fixed length of 131, which is
        /// the id byte plus 130 cell bytes. That length matches the 13 by 10 cells made by
        /// RegisterLocation only when HexagonsPerLocationX * HexagonsPerLocationY is 130. Every
        /// cell in the loop must exist, or GetCellByCellLocalCoordinates throws.
        /// </summary>
        private void writeBehaviour(List<byte> bytesList, int locationId)
        {
            bytesList.AddRange(BitConverter.GetBytes(131u));
            bytesList.Add((byte) DataBlockId.Behaviour);
            for (int i = 0; i < GlobalMapSettings.HexagonsPerLocationX * GlobalMapSettings.HexagonsPerLocationY; i++)
            {
                var row = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
                var col = i % GlobalMapSettings.HexagonsPerLocationX;
                Cell cell = GetCellByCellLocalCoordinates(locationId, new Vector2Int(col, row));
                var raceType = cell.Race;
                bytesList.Add((byte)raceType);
            }
        }
        
        /// <summary>
        /// Uses the same fixed-length, row-major layout as writeBehaviour, but writes one surface
        /// code per cell.
        /// </summary>
        private void writeSurface(List<byte> bytesList, int locationId)
        {
            bytesList.AddRange(BitConverter.GetBytes(131u));
            bytesList.Add((byte) DataBlockId.Surface);
            for (int i = 0; i < GlobalMapSettings.HexagonsPerLocationX * GlobalMapSettings.HexagonsPerLocationY; i++)
            {
                var row = Mathf.FloorToInt(i / GlobalMapSettings.HexagonsPerLocationX);
                var col = i % GlobalMapSettings.HexagonsPerLocationX;
                Cell cell = GetCellByCellLocalCoordinates(locationId, new Vector2Int(col, row));
                var surfaceType = cell.SurfaceType;
                // Surface types not listed in the switch, Blocked among them, fall through and are
                // written as 0.
                byte value = 0;
                switch (surfaceType)
                {
                    case CellSurfaceType.UnBlocked:
                        value = (byte) 1;
                        break;
                    case CellSurfaceType.NotANeutralZone:
                        value = (byte) 128;
                        break;
                    case CellSurfaceType.NeutralZone:
                        value = (byte) 129;
                        break;
                }
                bytesList.Add(value);
            }
        }

        /// <summary>
        /// DateTime.Now is local time. The length of 5 leaves four bytes for the seconds value
        /// after the id byte.
        /// </summary>
        private void writeBuildTime(List<byte> bytesList)
        {
            var t = (DateTime.Now);
            bytesList.AddRange(BitConverter.GetBytes(5u));
            bytesList.Add((byte) DataBlockId.BuildTime);
            bytesList.AddRange(BitConverter.GetBytes(t.Get1970Seconds()));
        }

        /// <summary>
        /// Throws for an unknown id unless no location is registered at all. In that case it
        /// registers the id at grid coordinate (0, 0) with a fresh cell grid, so packing can still
        /// run.
        /// </summary>
        private LocationInfo getLocation(int locationId)
        {
            if (_locationsById.ContainsKey(locationId))
                return _locationsById[locationId];
            else
            {
                if (_locationsById.Count == 0)
                {
                    //global map is cleared, but we still should have an opportunity to save our data
                    RegisterLocation(locationId, Vector2Int.zero);
                    return _locationsById[locationId];
                }
                else
                    throw new ApplicationException(
                        $"LocationGraph: cannot provide location by id {locationId} in that graph.");
            }
        }

        /// <summary>
        /// Gathers dirty ids in two passes: first locations flagged dirty, then locations with at
        /// least one dirty cell, skipping ids already found so each id is emitted once. The flags
        /// are only read, never cleared, so repeated calls report the same ids again. Events fire
        /// after both passes, in collection order.
        /// </summary>
        public void UpdateDirty()
        {
           var dirtyIds = new List<int>();
           foreach (var (id, loc) in _locationsById)
           {
               if (loc.IsDirty)
               {
                   dirtyIds.Add(id);
                   IsDirty = true;
               }
           }

           // This pass walks the cell maps rather than _locationsById, so it checks cells for
           // every location that has a grid.
           foreach (var (locId, cells) in _cellsByLocationId)
           {
               if (dirtyIds.Contains(locId))
                   continue;
               foreach (var (coord, cell) in cells)
               {
                   if (cell.IsDirty)
                   {
                       dirtyIds.Add(locId);
                       IsDirty = true;
                       // Stops scanning this location's cells at the first dirty one, since one is
                       // enough.
                       break;
                   }
               }
           }

           for (int i = 0; i < dirtyIds.Count; i++)
               (DirtyLocations as Subject<(int, bool)>).OnNext((dirtyIds[i], true));
        }

        /// <summary>
        /// Indexes the map directly, so an unknown coordinate throws KeyNotFoundException instead
        /// of returning a default.
        /// </summary>
        public int GetLocationIdByLocationCoordinates(Vector2Int coordinates) => _locationsByCoordinate[coordinates];

        /// <summary>
        /// These accessors index _locationsById directly and throw KeyNotFoundException for an
        /// unregistered id; none of them has getLocation's empty-graph fallback.
        /// </summary>
        public bool LocationObjectsAreRegistered(int locationId) => _locationsById[locationId].ObjectsAreRegistered();

        public bool LocationAnimationsAreRegistered(int locationId) => _locationsById[locationId].AnimationsAreRegistered();

        public MapObjectsStruct GetLocationObject(int locationId, uint id, uint typeId) => _locationsById[locationId].GetObject(id, typeId);

        public MapObjectsStruct GetLocationAnimation(int locationId, uint id, uint typeId) => _locationsById[locationId].GetAnimation(id, typeId);

        public bool ContainsLocationObject(int locationId, uint id, uint typeId) => _locationsById[locationId].ContainsObject(id, typeId);

        public bool ContainsLocationAnimation(int locationId, uint id, uint typeId) => _locationsById[locationId].ContainsAnimation(id, typeId);

        /// <summary>
        /// Attaches objects to a registered location. An unknown id throws ApplicationException
        /// before anything changes, and location 7 also logs an error message first.
        /// </summary>
        internal void RegisterLocationObjects(int locationId, IEnumerable<MapObjectsStruct> objects)
        {
            if(locationId == 7)
                Debug.LogError("RegisterLocationObjects 7");
            if (!_locationsById.ContainsKey(locationId))
                throw new ApplicationException($"LocationGraph: such location ({locationId}) doesn't exist!");
            var loc = _locationsById[locationId];
            loc.SetObjects(objects);
        }

        /// <summary>
        /// Uses the same guard as RegisterLocationObjects and hands the animations to the location.
        /// </summary>
        internal void RegisterLocationAnimations(int locationId, IEnumerable<MapObjectsStruct> animations)
        {
            if (!_locationsById.ContainsKey(locationId))
                throw new ApplicationException($"LocationGraph: such location ({locationId}) doesn't exist!");
            var loc = _locationsById[locationId];
            loc.SetAnimations(animations);
        }

        /// <summary>
        /// Uses the same guard and passes the transitions to the location, where writeTransitions
        /// later reads them.
        /// </summary>
        internal void RegisterLocationTransitions(int locationId, IEnumerable<MapTransitionsStruct> transitions)
        {
            if (!_locationsById.ContainsKey(locationId))
                throw new ApplicationException($"LocationGraph: such location ({locationId}) doesn't exist!");
            var loc = _locationsById[locationId];
            loc.SetTransitions(transitions);
        }

        /// <summary>
        /// Uses the same guard; the neighbour ids given here are what writeNeighbours packs.
        /// </summary>
        internal void RegisterLocationNeighbours(int locationId, IEnumerable<int> neighbours)
        {
            if (!_locationsById.ContainsKey(locationId))
                throw new ApplicationException($"LocationGraph: such location ({locationId}) doesn't exist!");
            var loc = _locationsById[locationId];
            loc.SetNeighbours(neighbours);
        }

        /// <summary>
        /// Stores the raw bin on the location; packLocation reads it back through GetBin only for
        /// its size log.
        /// </summary>
        internal void RegisterBin(int locationId, byte[] bytes)
        {
            if (!_locationsById.ContainsKey(locationId))
                throw new ApplicationException($"LocationGraph: such location ({locationId}) doesn't exist!");

            var loc = _locationsById[locationId];
            loc.SetBin(bytes);
        }
        
        /// <summary>
        /// Does nothing when either the id or the grid coordinate is already taken, so a repeated
        /// call never replaces an existing location. Otherwise it creates 13 by 10 Blocked cells
        /// and records each one in all three cell indexes.
        /// </summary>
        public void RegisterLocation(int locationId, Vector2Int locationCoordinates)
        {
            if(_locationsById.ContainsKey(locationId) || _locationsByCoordinate.ContainsKey(locationCoordinates))
                return;
            _locationsById.Add(locationId, new LocationInfo
            {
                Coordinates = locationCoordinates,
                Id = locationId
            });
            _locationsByCoordinate.Add(locationCoordinates, locationId);
            Dictionary<Vector2Int, Cell> cellsByCoord = new Dictionary<Vector2Int, Cell>();
            for (int localX = 0; localX < 13; localX++)
            {
                for (int localY = 0; localY < 10; localY++)
                {
                    var localCoordinates = new Vector2Int(localX, localY);
                    // The global position comes from the location's grid coordinate plus the local
                    // offset. If it collides with an existing cell, the Add below throws after
                    // _locationsById and _locationsByCoordinate were already updated.
                    var globalCoordinates = GlobalMapSettings.GetHexagonsGlobalPosition(locationCoordinates, localCoordinates);
                    // For example, local (2, 3) gets index HexagonsPerLocationX * 3 + 2.
                    var c = new Cell(GlobalMapSettings.HexagonsPerLocationX * localY + localX, locationId,
                        globalCoordinates, localCoordinates, CellSurfaceType.Blocked);
                    cellsByCoord.Add(localCoordinates, c);
                    _cellsByGlobalCoordinate.Add(globalCoordinates, c);
                    _globalCoordinatesByCells.Add(c, globalCoordinates);
                }
            }

            _cellsByLocationId.Add(locationId, cellsByCoord);
        }

        /// <summary>
        /// Removes every location except the one at coordinatesLeft, together with its cells in all
        /// three indexes. When no location sits at coordinatesLeft, locIdLeft stays -1 and
        /// everything is removed.
        /// </summary>
        internal void UnregisterAllLocationsExcept(Vector2Int coordinatesLeft)
        {
            int locIdLeft = -1;
            if (_locationsByCoordinate.ContainsKey(coordinatesLeft))
                locIdLeft = _locationsByCoordinate[coordinatesLeft];
            // Keys and Values are copied to lists because the dictionary is changed inside the
            // loop. A Dictionary enumerates both in matching order, so locIds[i] belongs to
            // locCoords[i].
            var locIds = _locationsByCoordinate.Values.ToList();
            var locCoords = _locationsByCoordinate.Keys.ToList();
            for (int i = 0; i < locIds.Count; i++)
            {
                if (locIds[i] == locIdLeft)
                    continue;
                _locationsByCoordinate.Remove(locCoords[i]);
                _locationsById.Remove(locIds[i]);
                var cellsByCoords = _cellsByLocationId[locIds[i]];
                foreach (var cent in cellsByCoords)
                {
                    // The inner dictionary is keyed by local coordinates, so the global-coordinate
                    // index is cleared by each cell's own global coordinates.
                    _cellsByGlobalCoordinate.Remove(cent.Value.GlobalCoordinates);
                    _globalCoordinatesByCells.Remove(cent.Value);
                }
                _cellsByLocationId.Remove(locIds[i]);
            }
        }

        /// <summary>
        /// Sets IsDirty from setDirty on every call, so a call with the default false clears any
        /// earlier dirty mark on the location. An unknown id throws KeyNotFoundException.
        /// </summary>
        internal void SetLocationName(int locationId, string locName, bool setDirty = false)
        {
            _locationsById[locationId].IsDirty = setDirty;
            _locationsById[locationId].Name = locName;
        }

        /// <summary>
        /// Stores the transition on the Cell object. writeTransitions takes its data from the
        /// location's own transition list, not from this field.
        /// </summary>
        internal void RegisterCellTransition(int locationId, Vector2Int localCoordinates, MapTransitionsStruct transition)
        {
            if(!_cellsByLocationId.ContainsKey(locationId))
                throw new ApplicationException($"LocationGraph: cannot register transition of cell ({localCoordinates.x},{localCoordinates.y}) of locationId {locationId} in that graph.");

            var cellsByLocalCoordinates = _cellsByLocationId[locationId];
            if (!cellsByLocalCoordinates.ContainsKey(localCoordinates))
                throw new ApplicationException(
                    $"cellsByLocalCoordinates doesn't contain cell with coordinates ({localCoordinates.x}, {localCoordinates.y})");
            var cell = cellsByLocalCoordinates[localCoordinates];
            cell.TransitionInfo = transition;
        }

        /// <summary>
        /// Returns the ids of the eight surrounding grid locations, ordered by row: y - 1 with x -
        /// 1, x and x + 1; then y with x - 1 and x + 1; then y + 1 with x - 1, x and x + 1. Empty
        /// slots stay 0, which cannot be told apart from a location whose id is 0. An unknown
        /// locationId throws KeyNotFoundException.
        /// </summary>
        public int[] GetAllNeightboursOf(int locationId)
        {
            var locationCoord = _locationsById[locationId].Coordinates;
            var result = new int[8];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x - 1, locationCoord.y - 1)))
                result[0] = _locationsByCoordinate[new Vector2Int(locationCoord.x - 1, locationCoord.y - 1)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x, locationCoord.y - 1)))
                result[1] = _locationsByCoordinate[new Vector2Int(locationCoord.x, locationCoord.y - 1)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x + 1, locationCoord.y - 1)))
                result[2] = _locationsByCoordinate[new Vector2Int(locationCoord.x + 1, locationCoord.y - 1)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x - 1, locationCoord.y)))
                result[3] = _locationsByCoordinate[new Vector2Int(locationCoord.x - 1, locationCoord.y)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x + 1, locationCoord.y)))
                result[4] = _locationsByCoordinate[new Vector2Int(locationCoord.x + 1, locationCoord.y)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x - 1, locationCoord.y + 1)))
                result[5] = _locationsByCoordinate[new Vector2Int(locationCoord.x - 1, locationCoord.y + 1)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x, locationCoord.y + 1)))
                result[6] = _locationsByCoordinate[new Vector2Int(locationCoord.x, locationCoord.y + 1)];
            if (_locationsByCoordinate.ContainsKey(new Vector2Int(locationCoord.x + 1, locationCoord.y + 1)))
                result[7] = _locationsByCoordinate[new Vector2Int(locationCoord.x + 1, locationCoord.y + 1)];
            return result;
        }
        
        /// <summary>
        /// Throws KeyNotFoundException for a coordinate with no cell, which is why the path
        /// searches call ContainsCellGlobalCoordinates first.
        /// </summary>
        public Cell GetCellByCellGlobalCoordinates(Vector2Int globalCoordinates)
        {
            return _cellsByGlobalCoordinate[globalCoordinates];
        }

        /// <summary>
        /// Logs which lookup fails, but the indexer below still throws KeyNotFoundException, so a
        /// missing location or cell ends the call.
        /// </summary>
        public Cell GetCellByCellLocalCoordinates(int locationId, Vector2Int localCoordinates)
        {
            if (!_cellsByLocationId.ContainsKey(locationId))
                Debug.LogError($"_cellsByLocalCoordinate doesn't contain {locationId}");
            if(!_cellsByLocationId[locationId].ContainsKey(localCoordinates))
                Debug.LogError($"_cellsByLocalCoordinate[{locationId}] doesn't contain {localCoordinates}");
            return _cellsByLocationId[locationId][localCoordinates];
        }

        /// <summary>
        /// Sets the race on the shared Cell instance and returns it. The re-insertions below store
        /// the same object under the same keys, because its hash depends only on LocationId and
        /// GlobalCoordinates, which do not change here.
        /// </summary>
        public Cell RegisterRace(int locationId, Vector2Int localCoordinates, CellRaceType race)
        {
            if (!_cellsByLocationId.ContainsKey(locationId))
                throw new ApplicationException(
                    $"LocationGraph: cannot provide cell of locationId {locationId} in that graph.");

            var cellsByLocalCoordinates = _cellsByLocationId[locationId];
            if (!cellsByLocalCoordinates.ContainsKey(localCoordinates))
                throw new ApplicationException(
                    $"cellsByLocalCoordinates doesn't contain cell with coordinates ({localCoordinates.x}, {localCoordinates.y})");
            var cell = cellsByLocalCoordinates[localCoordinates];
            cell.Race = race;
            cellsByLocalCoordinates[localCoordinates] = cell;
            _cellsByGlobalCoordinate.Remove(cell.GlobalCoordinates);
            _cellsByGlobalCoordinate.Add(cell.GlobalCoordinates, cell);
            _globalCoordinatesByCells.Remove(cell);
            _globalCoordinatesByCells.Add(cell, cell.GlobalCoordinates);
            return cell;
        }

        /// <summary>
        /// Follows the same flow as RegisterRace, but sets the surface type read by writeSurface
        /// and by the traversal mask test.
        /// </summary>
        public Cell RegisterCellSurface(int locationId, Vector2Int localCoordinates, CellSurfaceType surfaceType)
        {
            if (!_cellsByLocationId.ContainsKey(locationId))
                throw new ApplicationException(
                    $"LocationGraph: cannot provide cell of locationId {locationId} in that graph.");

            var cellsByLocalCoordinates = _cellsByLocationId[locationId];
            if (!cellsByLocalCoordinates.ContainsKey(localCoordinates))
                throw new ApplicationException(
                    $"cellsByLocalCoordinates doesn't contain cell with coordinates ({localCoordinates.x}, {localCoordinates.y})");
            var cell = cellsByLocalCoordinates[localCoordinates];
            cell.SurfaceType = surfaceType;
            cellsByLocalCoordinates[localCoordinates] = cell;
            _cellsByGlobalCoordinate.Remove(cell.GlobalCoordinates);
            _cellsByGlobalCoordinate.Add(cell.GlobalCoordinates, cell);
            _globalCoordinatesByCells.Remove(cell);
            _globalCoordinatesByCells.Add(cell, cell.GlobalCoordinates);
            return cell;
        }

        /// <summary>
        /// Coroutine form of the race-aware A* search, spread over frames. It yields
        /// WaitTill.NextFrame between batches of expansions. Its last yielded value is the route
        /// stack, or null when no route exists or the destination lies outside the search window,
        /// so a caller must take the final value.
        /// </summary>
        public IEnumerator FindPathCoroutine(Cell originCell, Cell destinationCell, CellSurfaceType traversableMask, ActorRace heroRace, Dictionary<Vector2Int, List<IActorView>>  actorsByGlobalCoordinates, bool considerRace)
        {
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> checkedPoints =
                new Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>();
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> possiblePoints =
                new Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>();
            Stack<Cell> resultRoute = null;
            // yeildInterval is ceil(ceil(distance)^1.1). A distance of 10 gives 10^1.1 ≈ 12.59, so
            // a yield comes every 13 expansions. A distance of 0 gives 0, but then the loop ends
            // at the first destination check, before the modulo is reached.
            var distance = Vector2Int.Distance(originCell.GlobalCoordinates, destinationCell.GlobalCoordinates);
            int yeildInterval =
                Mathf.CeilToInt(Mathf.Pow(Mathf.CeilToInt(distance),
                    1.1f)); //coefficient =1.1, optimal maxValue at 50 tiles
         
            // The origin starts closed with gCost 0 and is its own parent; route rebuilding stops
            // when it reaches the origin.
            checkedPoints.Add(originCell.GlobalCoordinates,
                (0f,
                    getHCost(originCell.GlobalCoordinates.x, originCell.GlobalCoordinates.y,
                        destinationCell.GlobalCoordinates.x, destinationCell.GlobalCoordinates.y),
                    originCell.GlobalCoordinates));
            Vector2Int currentPoint = originCell.GlobalCoordinates;
            Vector2Int destination = destinationCell.GlobalCoordinates;

            // The search window is 29 columns by 26 rows around the origin, with lowerX = x - 14
            // and lowerY = y - 12. RectInt.Contains includes the lower edges and excludes the
            // upper ones.
            var allowedSize = 29; //inclusive
            var halfSize = (allowedSize - 1) / 2;
            var heightSize = 26;
            var allowedHalfSize = (heightSize - 1) / 2;
            var lowerX = currentPoint.x - halfSize;
            var lowerY = currentPoint.y - allowedHalfSize;
            var upperX = lowerX + allowedSize;
            var upperY = lowerY + allowedSize;
            var alloweddRect = new RectInt(lowerX, lowerY, allowedSize,
                heightSize);

            var xDelta = destination.x - currentPoint.x;
            var yDelta = destination.y - currentPoint.y;
            // The window then moves a third of the way toward the destination, and integer
            // division truncates toward zero. Example: from (10, 10) to (25, 13), x moves from -4
            // by 5 to 1, covering 1 to 29. y moves from -2 by 1 to -1, covering -1 to 24, so (25,
            // 13) is inside.
            alloweddRect.x += xDelta / 3;
            alloweddRect.y += yDelta / 3;

            // A destination outside the window ends the search at once with a null result; cells
            // outside the window are never expanded either.
            if (!alloweddRect.Contains(
                destination)) //the point is too far = pathfinding is impossible due to limitations
            {
                yield return resultRoute;
                yield break;
            }
            int it = 0;
            while (true)
            {
                // Reaching the destination rebuilds the route by following parents back to the
                // origin. Because pushing starts at the end, Pop returns the first step, and the
                // origin itself is left out. When origin equals destination the stack is empty,
                // not null.
                if (currentPoint == destination)
                {
                    resultRoute = new Stack<Cell>();

                    for (Vector2Int point = destination;
                        point != originCell.GlobalCoordinates;
                        point = checkedPoints[point].parent)
                    {
                        var cell = GetCellByCellGlobalCoordinates(point);
                        resultRoute.Push(cell);
                    }

                    break;
                }

                // Rows are offset, so the diagonal neighbours depend on the row's parity: for odd
                // y they are x - 1 and x, for even y they are x and x + 1. From (4, 3) the cells
                // in row 4 are (3, 4) and (4, 4); from (4, 2) the cells in row 3 are (4, 3) and
                // (5, 3).
                considerNeighbour(new Vector2Int(currentPoint.x - 1, currentPoint.y));
                considerNeighbour(new Vector2Int(currentPoint.x + 1, currentPoint.y));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                    currentPoint.y + 1));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                    currentPoint.y + 1));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                    currentPoint.y - 1));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                    currentPoint.y - 1));

                // An empty open set means every reachable cell in the window was expanded without
                // reaching the destination, so the loop exits with resultRoute still null.
                if (possiblePoints.Count == 0)
                    break;
                
                // Picks the open cell with the lowest gCost + hCost by sorting the whole open set,
                // so each step costs O(n log n) in its size. The small random term in hCost
                // settles near ties.
                var minPair = possiblePoints
                    .OrderBy(kvp => (kvp.Value.gCost + kvp.Value.hCost)).First();
                possiblePoints.Remove(minPair.Key);
                checkedPoints.Add(minPair.Key,
                    (minPair.Value.gCost, minPair.Value.hCost,
                        minPair.Value.parent));
                currentPoint = minPair.Key;

                // The first expansion (it = 0) yields at once, and after that one yield comes
                // every yeildInterval expansions.
                if (it++ % yeildInterval == 0)
                    yield return WaitTill.NextFrame; //spread the work between several frames
               }

            yield return resultRoute;

            // This local function reads currentPoint, alloweddRect and both point sets from the
            // enclosing method, so it always works with the point being expanded at that moment.
            void considerNeighbour(Vector2Int coordinate)
            {
                if (!ContainsCellGlobalCoordinates(coordinate))
                    return;
                var tempCell = GetCellByCellGlobalCoordinates(coordinate);
                var surface = tempCell.SurfaceType;
                var race = tempCell.Race;
                
                // A neighbour is accepted when it is inside the window and not yet closed, and
                // when every flag in its surface is also in traversableMask; a surface with no
                // flags passes any mask. A non-neutral cell must also be free of rival actors, and
                // with considerRace the cell's race must allow the hero's race.
                if (alloweddRect.Contains(coordinate) &&
                    !checkedPoints.ContainsKey(coordinate) && ContainsCellGlobalCoordinates(coordinate) &&
                    ((GetCellByCellGlobalCoordinates(coordinate).SurfaceType & traversableMask) ==
                     surface) && ((surface == CellSurfaceType.NeutralZone) || isFreeOfRivals(coordinate)) &&//only neutral zone can be traversed by rival
                    (considerRace ? race.IsRaceWiseTraversableBy(heroRace) : true))
                {
                    // Every step costs 1, so gCost is the step count from the origin. A cheaper
                    // total replaces the open entry and its parent.
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, coordinate.x,
                        coordinate.y);
                    var totalCost = gCost + hCost;
                    
                    if (!possiblePoints.ContainsKey(coordinate))
                        possiblePoints.Add(coordinate,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[coordinate].gCost +
                        possiblePoints[coordinate].hCost)
                        possiblePoints[coordinate] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(coordinate) &&
                        checkedPoints[coordinate].gCost +
                        checkedPoints[coordinate]
                            .hCost > totalCost)
                        checkedPoints[coordinate] =
                            (gCost, hCost, currentPoint);
                }
            }

            // Here the destination always counts as free, even with a rival standing on it. On any
            // other cell, an actor whose race IsRivalTo the hero blocks it.
            bool isFreeOfRivals(Vector2Int coordinate)
            {
                if (coordinate == destination)
                    return true;
                if (!actorsByGlobalCoordinates.ContainsKey(coordinate))
                    return true;
                var actorList = actorsByGlobalCoordinates[coordinate];
                foreach (var actor in actorList)
                {
                    if (actor.Race.IsRivalTo(heroRace))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Synchronous race-aware A* with the same window, neighbour order and filters as
        /// FindPathCoroutine; it returns the route stack or null. Its isFreeOfRivals makes no
        /// exception for the destination, so a rival standing on a non-neutral destination cell
        /// makes that cell unreachable.
        /// </summary>
        public Stack<Cell> FindPath(Cell originCell, Cell destinationCell, CellSurfaceType traversableMask, ActorRace heroRace, Dictionary<Vector2Int, List<IActorView>>  actorsByGlobalCoordinates, bool considerRace)
        {
            Stack<Cell> resultRoute = null;
            
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> checkedPoints =
                new Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>();
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> possiblePoints =
                new Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>();
             
            var distance = Vector2Int.Distance(originCell.GlobalCoordinates, destinationCell.GlobalCoordinates);
            int yeildInterval =
                Mathf.CeilToInt(Mathf.Pow(Mathf.CeilToInt(distance),
                    1.1f)); //coefficient =1.1, optimal maxValue at 50 tiles

            checkedPoints.Add(originCell.GlobalCoordinates,
                (0f,
                    getHCost(originCell.GlobalCoordinates.x, originCell.GlobalCoordinates.y,
                        destinationCell.GlobalCoordinates.x, destinationCell.GlobalCoordinates.y),
                    originCell.GlobalCoordinates));
            Vector2Int currentPoint = originCell.GlobalCoordinates;
            Vector2Int destination = destinationCell.GlobalCoordinates;

            var allowedSize = 29; //inclusive
            var halfSize = (allowedSize - 1) / 2;
            var heightSize = 26;
            var allowedHalfSize = (heightSize - 1) / 2;
            var lowerX = currentPoint.x - halfSize;
            var lowerY = currentPoint.y - allowedHalfSize;
            var upperX = lowerX + allowedSize;
            var upperY = lowerY + allowedSize;
            var alloweddRect = new RectInt(lowerX, lowerY, allowedSize,
                heightSize);

            var xDelta = destination.x - currentPoint.x;
            var yDelta = destination.y - currentPoint.y;
            alloweddRect.x += xDelta / 3;
            alloweddRect.y += yDelta / 3;

            // The same window test as in the coroutine; a destination outside it returns null
            // immediately.
            if (!alloweddRect.Contains(destination)) //the point is too far = pathfinding is impossible due to limitations
                return resultRoute;
            while (true)
            {
                if (currentPoint == destination)
                {
                    resultRoute = new Stack<Cell>();

                    for (Vector2Int point = destination;
                        point != originCell.GlobalCoordinates;
                        point = checkedPoints[point].parent)
                    {
                        var cell = GetCellByCellGlobalCoordinates(point);
                        resultRoute.Push(cell);
                    }

                    break;
                }

                considerNeighbour(new Vector2Int(currentPoint.x - 1, currentPoint.y));
                considerNeighbour(new Vector2Int(currentPoint.x + 1, currentPoint.y));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                    currentPoint.y + 1));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                    currentPoint.y + 1));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                    currentPoint.y - 1));
                considerNeighbour(new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                    currentPoint.y - 1));
                
                if (possiblePoints.Count == 0)
                    break;

                var minPair = possiblePoints
                    .OrderBy(kvp => (kvp.Value.gCost + kvp.Value.hCost)).First();
                possiblePoints.Remove(minPair.Key);
                checkedPoints.Add(minPair.Key,
                    (minPair.Value.gCost, minPair.Value.hCost,
                        minPair.Value.parent));
                currentPoint = minPair.Key;
            }

            return resultRoute;

            bool isFreeOfRivals(Vector2Int coordinate)
            {
                if (!actorsByGlobalCoordinates.ContainsKey(coordinate))
                    return true;
                var actorList = actorsByGlobalCoordinates[coordinate];
                foreach (var actor in actorList)
                {
                    if (actor.Race.IsRivalTo(heroRace))
                        return false;
                }
                return true;
            }
            void considerNeighbour(Vector2Int coordinate)
            {
                if (!ContainsCellGlobalCoordinates(coordinate))
                    return;
                var tempCell = GetCellByCellGlobalCoordinates(coordinate);
                var surface = tempCell.SurfaceType;
                var race = tempCell.Race;
                // The race check goes through RaceUtility.IsRaceWiseTraversableBy; apart from that
                // the filter is the same as in the coroutine.
                if (alloweddRect.Contains(coordinate) &&
                        !checkedPoints.ContainsKey(coordinate) && ContainsCellGlobalCoordinates(coordinate) &&
                        ((GetCellByCellGlobalCoordinates(coordinate).SurfaceType & traversableMask) ==
                         surface) && ((surface == CellSurfaceType.NeutralZone) || isFreeOfRivals(coordinate)) &&//only neutral zone can be traversed by rival
                        (considerRace ? RaceUtility.IsRaceWiseTraversableBy(race, heroRace) : true))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, coordinate.x, coordinate.y);
                    var totalCost = gCost + hCost;
                        
                    if (!possiblePoints.ContainsKey(coordinate))
                        possiblePoints.Add(coordinate, (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[coordinate].gCost + possiblePoints[coordinate].hCost)
                        possiblePoints[coordinate] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(coordinate) &&
                            checkedPoints[coordinate].gCost + checkedPoints[coordinate].hCost > totalCost)
                        checkedPoints[coordinate] = (gCost, hCost, currentPoint);
                }
            }
        }
        
        /// <summary>
        /// A* driven by a list of actor wrappers. Any actor whose race differs from the hero's and
        /// who is not standing on the destination blocks its cell, whatever the surface. No
        /// race-traversal or neutral-zone rules apply.
        /// </summary>
        public Stack<Cell> FindPath(Cell originCell, Cell destinationCell, CellSurfaceType traversableMask, IEnumerable<ActorViewWrapper> actors)
        {
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> checkedPoints =
                new Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>();
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> possiblePoints =
                new Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>();
            checkedPoints.Add(originCell.GlobalCoordinates,
                (0f,
                    getHCost(originCell.GlobalCoordinates.x, originCell.GlobalCoordinates.y,
                        destinationCell.GlobalCoordinates.x, destinationCell.GlobalCoordinates.y),
                    originCell.GlobalCoordinates));

            // First throws InvalidOperationException when no actor has IsHero set.
            var heroRace = actors.Where(a => a.IsHero).First().Race;
            // A deferred LINQ query: each Contains call below runs it again and calls
            // GetGlobalGridPosition on the actors, so positions reflect the actors at the moment
            // of each check.
            var rivalsPositions = actors.Where(a => (a.Race != heroRace) && a.GetGlobalGridPosition() != destinationCell.GlobalCoordinates).Select(a => a.GetGlobalGridPosition());
            
            Vector2Int origin = originCell.GlobalCoordinates;
            Vector2Int currentPoint = originCell.GlobalCoordinates;
            Vector2Int destination = destinationCell.GlobalCoordinates;

            var rivalsPositionsHashSet = rivalsPositions;

            Stack<Cell> resultRoute = null;
            
            var allowedSize = 29; //inclusive
            var halfSize = (allowedSize - 1) / 2;
            var heightSize = 26;
            var allowedHalfSize = (heightSize - 1) / 2;
            var lowerX = currentPoint.x - halfSize;
            var lowerY = currentPoint.y - allowedHalfSize;
            var upperX = lowerX + allowedSize;
            var upperY = lowerY + allowedSize;
            var alloweddRect = new RectInt(lowerX, lowerY, allowedSize,
                heightSize);

            var xDelta = destination.x - currentPoint.x;
            var yDelta = destination.y - currentPoint.y;
            alloweddRect.x += xDelta / 3;
            alloweddRect.y += yDelta / 3;

            if (!alloweddRect.Contains(
                destination)) //the point is too far = pathfinding is impossible due to limitations
                return resultRoute;
            while (true)
            {
                if (currentPoint == destination)
                {
                    resultRoute = new Stack<Cell>();

                    for (Vector2Int point = destination;
                        point != origin;
                        point = checkedPoints[point].parent)
                    {
                        var cell = GetCellByCellGlobalCoordinates(point);
                        resultRoute.Push(cell);
                    }

                    break;
                }

                // The same six offset-row neighbours as the other searches, written out one by
                // one; each block below applies the same filter and open-set update.
                Vector2Int left = new Vector2Int(currentPoint.x - 1, currentPoint.y);
                Vector2Int right = new Vector2Int(currentPoint.x + 1, currentPoint.y);
                Vector2Int upLeft = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                    currentPoint.y + 1);
                Vector2Int upRight = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                    currentPoint.y + 1);
                Vector2Int downLeft = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                    currentPoint.y - 1);
                Vector2Int downRight = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                    currentPoint.y - 1);

                if (alloweddRect.Contains(left) &&
                    !checkedPoints.ContainsKey(left) && ContainsCellGlobalCoordinates(left) &&
                    ((GetCellByCellGlobalCoordinates(left).SurfaceType & traversableMask) ==
                     GetCellByCellGlobalCoordinates(left).SurfaceType) &&
                    !rivalsPositionsHashSet.Contains(left))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, left.x, left.y);
                    var totalCost = gCost + hCost;
                    
                    if (!possiblePoints.ContainsKey(left))
                        possiblePoints.Add(left,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[left].gCost +
                             possiblePoints[left].hCost)
                        possiblePoints[left] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(left) &&
                        checkedPoints[left].gCost +
                        checkedPoints[left]
                            .hCost > totalCost)
                        checkedPoints[left] =
                            (gCost, hCost, currentPoint);
                }

                if (alloweddRect.Contains(right) &&
                    !checkedPoints.ContainsKey(right) && ContainsCellGlobalCoordinates(right) &&
                    ((GetCellByCellGlobalCoordinates(right).SurfaceType & traversableMask) ==
                     GetCellByCellGlobalCoordinates(right).SurfaceType) &&
                    !rivalsPositionsHashSet.Contains(right))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, right.x, right.y);
                    var totalCost = gCost + hCost;
                    
                    if (!possiblePoints.ContainsKey(right))
                        possiblePoints.Add(right,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[right].gCost +
                             possiblePoints[right].hCost)
                        possiblePoints[right] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(right) &&
                        checkedPoints[right].gCost +
                        checkedPoints[right].hCost > totalCost)
                        checkedPoints[right] = (gCost, hCost, currentPoint);
                }

                if (alloweddRect.Contains(upLeft) &&
                    !checkedPoints.ContainsKey(upLeft) && ContainsCellGlobalCoordinates(upLeft) &&
                    ((GetCellByCellGlobalCoordinates(upLeft).SurfaceType & traversableMask) ==
                     GetCellByCellGlobalCoordinates(upLeft).SurfaceType) &&
                    !rivalsPositionsHashSet.Contains(upLeft))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, upLeft.x, upLeft.y);
                    var totalCost = gCost + hCost;
                    
                    if (!possiblePoints.ContainsKey(upLeft))
                        possiblePoints.Add(upLeft,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[upLeft].gCost +
                             possiblePoints[upLeft].hCost)
                        possiblePoints[upLeft] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(upLeft) &&
                        checkedPoints[upLeft].gCost +
                        checkedPoints[upLeft]
                            .hCost > totalCost)
                        checkedPoints[upLeft] =
                            (gCost, hCost, currentPoint);
                }

                if (alloweddRect.Contains(upRight) &&
                    !checkedPoints.ContainsKey(upRight) && ContainsCellGlobalCoordinates(upRight) &&
                    ((GetCellByCellGlobalCoordinates(upRight).SurfaceType & traversableMask) ==
                     GetCellByCellGlobalCoordinates(upRight).SurfaceType) &&
                    !rivalsPositionsHashSet.Contains(upRight))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, upRight.x, upRight.y);
                    var totalCost = gCost + hCost;
                    
                    if (!possiblePoints.ContainsKey(upRight))
                        possiblePoints.Add(upRight,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[upRight].gCost +
                             possiblePoints[upRight].hCost)
                        possiblePoints[upRight] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(upRight) &&
                        checkedPoints[upRight].gCost +
                        checkedPoints[upRight]
                            .hCost > totalCost)
                        checkedPoints[upRight] =
                            (gCost, hCost, currentPoint);
                }

                if (alloweddRect.Contains(downLeft) &&
                    !checkedPoints.ContainsKey(downLeft) && ContainsCellGlobalCoordinates(downLeft) &&
                    ((GetCellByCellGlobalCoordinates(downLeft).SurfaceType & traversableMask) ==
                     GetCellByCellGlobalCoordinates(downLeft).SurfaceType) &&
                    !rivalsPositionsHashSet.Contains(downLeft))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, downLeft.x, downLeft.y);
                    var totalCost = gCost + hCost;

                    if (!possiblePoints.ContainsKey(downLeft))
                        possiblePoints.Add(downLeft,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[downLeft].gCost +
                        possiblePoints[downLeft].hCost)
                        possiblePoints[downLeft] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(downLeft) &&
                        checkedPoints[downLeft].gCost +
                        checkedPoints[downLeft]
                            .hCost > totalCost)
                        checkedPoints[downLeft] =
                            (gCost, hCost, currentPoint);
                }

                if (alloweddRect.Contains(downRight) &&
                    !checkedPoints.ContainsKey(downRight) && ContainsCellGlobalCoordinates(downRight) &&
                    ((GetCellByCellGlobalCoordinates(downRight).SurfaceType & traversableMask) ==
                     GetCellByCellGlobalCoordinates(downRight).SurfaceType) &&
                    !rivalsPositionsHashSet.Contains(downRight))
                {
                    var gCost = getGCost(checkedPoints, currentPoint);
                    var hCost = getHCost(destination.x, destination.y, downRight.x, downRight.y);
                    var totalCost = gCost + hCost;
                    
                    if (!possiblePoints.ContainsKey(downRight))
                        possiblePoints.Add(downRight,
                            (gCost, hCost, currentPoint));
                    else if (totalCost < possiblePoints[downRight].gCost +
                             possiblePoints[downRight].hCost)
                        possiblePoints[downRight] = (gCost, hCost, currentPoint);

                    if (checkedPoints.ContainsKey(downRight) &&
                        checkedPoints[downRight].gCost +
                        checkedPoints[downRight]
                            .hCost > totalCost)
                        checkedPoints[downRight] =
                            (gCost, hCost, currentPoint);
                }

                // Returns null when the open set runs out, the same result as a destination
                // outside the window.
                if (possiblePoints.Count == 0)
                    return null;
                var minPair = possiblePoints
                    .OrderBy(kvp => (kvp.Value.gCost + kvp.Value.hCost)).First();
                possiblePoints.Remove(minPair.Key);
                checkedPoints.Add(minPair.Key,
                    (minPair.Value.gCost, minPair.Value.hCost,
                        minPair.Value.parent));
                currentPoint = minPair.Key;
            }

            return resultRoute;
        }

        /// <summary>
        /// Straight-line estimate between two cells. The half-cell offset subtracted into delayX is
        /// added straight back, so h works out to sqrt(dx² + dy²); for example, (2, 3) to (5, 7)
        /// gives sqrt(9 + 16) = 5. A random term within ±0.001 is added, so repeated searches can
        /// pick different routes among equally long ones.
        /// </summary>
        private float getHCost(int fromX, int fromY, int toX, int toY)
        {
            var dx = toX - fromX;
            var delayX = dx - ((toY % 2 == 0 ? 0 : 1) * 0.5f);
            
            var h = Mathf.Sqrt(Mathf.Pow(delayX + ((toY % 2 == 0 ? 0 : 1) * 0.5f), 2) + Mathf.Pow(toY - fromY, 2)) +
                    UnityEngine.Random.Range(-1f, 1f) * 0.001f;
            return h;
        }

        /// <summary>
        /// The cost of stepping from fromPoint is its recorded gCost plus one. fromPoint must
        /// already be in checkedPoints, or the indexer throws.
        /// </summary>
        private float getGCost(Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)> checkedPoints, Vector2Int fromPoint)
        {
            var topParentPair = checkedPoints[fromPoint];
            return topParentPair.gCost + 1;
        }

        /// <summary>
        /// Recursive form of the actor-list search: each call expands one cell, then recurses on
        /// the cheapest open cell, with no window limit, so the call depth grows by one per
        /// expanded cell. The caller must seed checkedPoints with the origin, because getGCost
        /// reads the current point from it.
        /// </summary>
        private Stack<Cell> findPath(Vector2Int origin, Vector2Int destination, Vector2Int currentPoint,
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>
                checkedPoints,
            Dictionary<Vector2Int, (float gCost, float hCost, Vector2Int parent)>
                possiblePoints, CellSurfaceType traversableMask, IEnumerable<Vector2Int> rivalsPositions)
        {
            if (currentPoint == destination)
            {
                var resultRoute = new Stack<Cell>();

                for (Vector2Int point = destination;
                    point != origin;
                    point = checkedPoints[point].parent)
                {
                    var cell = GetCellByCellGlobalCoordinates(point);
                    resultRoute.Push(cell);
                }

                return resultRoute;
            }

            Vector2Int left = new Vector2Int(currentPoint.x - 1, currentPoint.y);
            Vector2Int right = new Vector2Int(currentPoint.x + 1, currentPoint.y);
            Vector2Int upLeft = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                currentPoint.y + 1);
            Vector2Int upRight = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                currentPoint.y + 1);
            Vector2Int downLeft = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1),
                currentPoint.y - 1);
            Vector2Int downRight = new Vector2Int(currentPoint.x - (currentPoint.y % 2 == 0 ? 0 : 1) + 1,
                currentPoint.y - 1);

            // With no window test, any existing cell whose surface fits the mask and holds no
            // rival position is a candidate, however far it is from the origin.
            if (!checkedPoints.ContainsKey(left) && ContainsCellGlobalCoordinates(left) &&
                ((GetCellByCellGlobalCoordinates(left).SurfaceType & traversableMask) ==
                 GetCellByCellGlobalCoordinates(left).SurfaceType) &&
                !rivalsPositions.Contains(left))
            {
                var gCost = getGCost(checkedPoints, currentPoint);
                var hCost = getHCost(destination.x, destination.y, left.x, left.y);
                var totalCost = gCost + hCost;
                
                if (!possiblePoints.ContainsKey(left))
                    possiblePoints.Add(left,
                        (gCost, hCost, currentPoint));
                else if (totalCost < possiblePoints[left].gCost +
                         possiblePoints[left].hCost)
                    possiblePoints[left] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(left) &&
                    checkedPoints[left].gCost +
                    checkedPoints[left]
                        .hCost > totalCost)
                    checkedPoints[left] = (gCost, hCost, currentPoint);
            }

            if (!checkedPoints.ContainsKey(right) && ContainsCellGlobalCoordinates(right) &&
                ((GetCellByCellGlobalCoordinates(right).SurfaceType & traversableMask) ==
                 GetCellByCellGlobalCoordinates(right).SurfaceType) &&
                !rivalsPositions.Contains(right))
            {
                var gCost = getGCost(checkedPoints, currentPoint);
                var hCost = getHCost(destination.x, destination.y, right.x, right.y);
                var totalCost = gCost + hCost;
                
                if (!possiblePoints.ContainsKey(right))
                    possiblePoints.Add(right,
                        (gCost, hCost, currentPoint));
                else if (totalCost < possiblePoints[right].gCost +
                         possiblePoints[right].hCost)
                    possiblePoints[right] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(right) &&
                    checkedPoints[right].gCost +
                    checkedPoints[right]
                        .hCost > totalCost)
                    checkedPoints[right] = (gCost, hCost, currentPoint);
            }

            if (!checkedPoints.ContainsKey(upLeft) && ContainsCellGlobalCoordinates(upLeft) &&
                ((GetCellByCellGlobalCoordinates(upLeft).SurfaceType & traversableMask) ==
                 GetCellByCellGlobalCoordinates(upLeft).SurfaceType) &&
                !rivalsPositions.Contains(upLeft))
            {
                var gCost = getGCost(checkedPoints, currentPoint);
                var hCost = getHCost(destination.x, destination.y, upLeft.x, upLeft.y);
                var totalCost = gCost + hCost;
                
                if (!possiblePoints.ContainsKey(upLeft))
                    possiblePoints.Add(upLeft,
                        (gCost, hCost, currentPoint));
                else if (totalCost < possiblePoints[upLeft].gCost +
                         possiblePoints[upLeft].hCost)
                    possiblePoints[upLeft] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(upLeft) &&
                    checkedPoints[upLeft].gCost +
                    checkedPoints[upLeft]
                        .hCost > totalCost)
                    checkedPoints[upLeft] =
                        (gCost, hCost, currentPoint);
            }

            if (!checkedPoints.ContainsKey(upRight) && ContainsCellGlobalCoordinates(upRight) &&
                ((GetCellByCellGlobalCoordinates(upRight).SurfaceType & traversableMask) ==
                 GetCellByCellGlobalCoordinates(upRight).SurfaceType) &&
                !rivalsPositions.Contains(upRight))
            {
                var gCost = getGCost(checkedPoints, currentPoint);
                var hCost = getHCost(destination.x, destination.y, upRight.x, upRight.y);
                var totalCost = gCost + hCost;
                
                if (!possiblePoints.ContainsKey(upRight))
                    possiblePoints.Add(upRight,
                        (gCost, hCost, currentPoint));
                else if (totalCost < possiblePoints[upRight].gCost +
                         possiblePoints[upRight].hCost)
                    possiblePoints[upRight] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(upRight) &&
                    checkedPoints[upRight].gCost +
                    checkedPoints[upRight]
                        .hCost > totalCost)
                    checkedPoints[upRight] =
                        (gCost, hCost, currentPoint);
            }

            if (!checkedPoints.ContainsKey(downLeft) && ContainsCellGlobalCoordinates(downLeft) &&
                ((GetCellByCellGlobalCoordinates(downLeft).SurfaceType & traversableMask) ==
                 GetCellByCellGlobalCoordinates(downLeft).SurfaceType) &&
                !rivalsPositions.Contains(downLeft))
            {
                var gCost = getGCost(checkedPoints, currentPoint);
                var hCost = getHCost(destination.x, destination.y, downLeft.x, downLeft.y);
                var totalCost = gCost + hCost;
                
                if (!possiblePoints.ContainsKey(downLeft))
                    possiblePoints.Add(downLeft,
                        (gCost, hCost, currentPoint));
                else if (totalCost < possiblePoints[downLeft].gCost +
                         possiblePoints[downLeft].hCost)
                    possiblePoints[downLeft] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(downLeft) &&
                    checkedPoints[downLeft].gCost +
                    checkedPoints[downLeft]
                        .hCost > totalCost)
                    checkedPoints[downLeft] =
                        (gCost, hCost, currentPoint);
            }

            if (!checkedPoints.ContainsKey(downRight) && ContainsCellGlobalCoordinates(downRight) &&
                ((GetCellByCellGlobalCoordinates(downRight).SurfaceType & traversableMask) ==
                 GetCellByCellGlobalCoordinates(downRight).SurfaceType) &&
                !rivalsPositions.Contains(downRight))
            {
                var gCost = getGCost(checkedPoints, currentPoint);
                var hCost = getHCost(destination.x, destination.y, downRight.x, downRight.y);
                var totalCost = gCost + hCost;
                
                if (!possiblePoints.ContainsKey(downRight))
                    possiblePoints.Add(downRight,
                        (gCost, hCost, currentPoint));
                else if (totalCost < possiblePoints[downRight].gCost +
                         possiblePoints[downRight].hCost)
                    possiblePoints[downRight] = (gCost, hCost, currentPoint);

                if (checkedPoints.ContainsKey(downRight) &&
                    checkedPoints[downRight].gCost +
                    checkedPoints[downRight]
                        .hCost > totalCost)
                    checkedPoints[downRight] =
                        (gCost, hCost, currentPoint);
            }

            // A drained open set returns null, and every call further up the recursion passes that
            // null back.
            if (possiblePoints.Count == 0)
                return null;
            var minPair = possiblePoints
                .OrderBy(kvp => (kvp.Value.gCost + kvp.Value.hCost)).First();
            possiblePoints.Remove(minPair.Key);
            checkedPoints.Add(minPair.Key,
                (minPair.Value.gCost, minPair.Value.hCost,
                    minPair.Value.parent));

            // The cheapest open cell is closed before the recursive call, so each level works on
            // strictly more closed points than the one above.
            return findPath(origin, destination, minPair.Key, checkedPoints,
                possiblePoints, traversableMask, rivalsPositions);
        }
    }
}
