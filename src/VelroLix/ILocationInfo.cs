/*
 * Declares what the location graph needs of one location. This covers flags for its load and
 * upload state, its cells keyed by local coordinates, and the edits it takes: new object ids,
 * adding and removing objects, a name and a neighbour slot. It also declares a packed map file and
 * an observable for each part of its map data. It holds no logic, and implementations decide when
 * each stream emits.
 */
using System;
using System.Collections.Generic;
using UniRx;

namespace VelroLix
{
    /// <summary>What the location graph reads of a location (NewLocationInfo).</summary>
    public interface ILocationInfo
    {
        int Id { get; }
        bool IsLoaded { get; }
        bool IsDirty { get; }
        bool IsLoading { get; }
        /// <summary>
        /// IsUploading is the only state flag with a setter, so callers can mark an upload as begun
        /// or finished.
        /// </summary>
        bool IsUploading { get; set; }
        IReadOnlyDictionary<UnityEngine.Vector2Int, NewLocationGraph.Cell> CellsByLocalCoordinates { get; }
        void Load();
        uint GetNextObjectId();
        void AddObject(MapObjectsStruct newObject);
        void RemoveObject(MapObjectsStruct removedObject);
        byte[] PackMapFile();
        IObservable<Unit> OnLoadedObservable { get; }
        IObservable<DateTime> BuildDateObservable { get; }
        IObservable<IReadOnlyList<CellSurfaceType>> SurfaceObservable { get; }
        IObservable<IReadOnlyList<CellRaceType>> BehaviourObservable { get; }
        IObservable<byte[]> BackgroundBinObservable { get; }
        IObservable<IReadOnlyList<MapTransitionsStruct>> TransitionsObservable { get; }
        /// <summary>
        /// Objects come as a reactive collection rather than a list stream, so subscribers can
        /// react to each added or removed object.
        /// </summary>
        IReadOnlyReactiveCollection<MapObjectsStruct> ObjectsObservable { get; }
        IObservable<IReadOnlyList<int>> NeighboursObservable { get; }
        IReadOnlyList<int> Neighbours { get; }
        LocationIdXmlNodePairBoolPair ObjectTypes { get; }
        IReadOnlyList<XmlModels.Location.Objects.Action> GetActions();
        bool ContainsObjectTypes();
        void SetName(string newName);
        void SetNeighbour(int index, int newVal);
    }
}
