/*
 * Declares the data and value asset types used for map update playback, plus a component that
 * holds references to them. MapUpdateInfo wraps one MapUpdateStruct with a fold flag and its
 * creation time. The four asset classes only bind the generic reactive value bases to these types,
 * so they can be created from the asset menu.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VelroLix
{
    public class MapUpdateInfo
    {
        /// <summary>
        /// A plain flag with no behaviour attached in this class.
        /// </summary>
        public bool Folded;
        /// <summary>
        /// Captured once, in local time, when the instance is constructed.
        /// </summary>
        public System.DateTime Time = System.DateTime.Now;
        public MapUpdateStruct MapUpdate;
    }

    /// <summary>
    /// A stateless value over a list of MapUpdateInfo; the manager below uses it as its play
    /// sequence.
    /// </summary>
    [CreateAssetMenu(fileName = "MapUpdateInfoListReactiveStatelessValue",
        menuName = "TMagic/Values/Reactive Stateless/MapUpdateInfoListReactiveStatelessValue", order = 0)]
    public class MapUpdateInfoListReactiveStatelessValue : ReactiveStatelessValueBase<IList<MapUpdateInfo>>
    {
    }

    /// <summary>
    /// The stateful counterpart holds a list of cell records; the manager keeps its currently shown
    /// history in it.
    /// </summary>
    [CreateAssetMenu(fileName = "MapUpdatePlaybackCellInfoRecordListReactiveStatefulValue",
        menuName = "TMagic/Values/Reactive Stateful/MapUpdatePlaybackCellInfoRecordListReactiveStatefulValue",
        order = 0)]
    public class MapUpdatePlaybackCellInfoRecordListReactiveStatefulValue
        : ReactiveStatefulValueBase<IList<MapUpdatePlaybackCellInfoRecord>>
    {
    }

    [CreateAssetMenu(fileName = "MapUpdatePlaybackCellInfoRecordReactiveStatelessValue",
        menuName = "TMagic/Values/Reactive Stateless/MapUpdatePlaybackCellInfoRecordReactiveStatelessValue",
        order = 0)]
    public class MapUpdatePlaybackCellInfoRecordReactiveStatelessValue
        : ReactiveStatelessValueBase<MapUpdatePlaybackCellInfoRecord>
    {
    }

    [CreateAssetMenu(fileName = "MapUpdateReactiveStatelessValue",
        menuName = "TMagic/Values/Reactive Stateless/MapUpdateReactiveStatelessValue", order = 0)]
    public class MapUpdateReactiveStatelessValue : ReactiveStatelessValueBase<MapUpdateStruct>
    {
    }

    /// <summary>
    /// Holds only inspector-assigned references: the play sequence and its speed, the record
    /// stream, colours for add, delete and overwrite, the graph and the shown history.
    /// </summary>
    public class MapUpdatesFrameworkPlaybackManager : MonoBehaviour
    {
        [SerializeField] private MapUpdateInfoListReactiveStatelessValue _mapUpdatePlaySequence;
        [SerializeField] private FloatValue _sequenceSpeed;
        [SerializeField] private MapUpdatePlaybackCellInfoRecordReactiveStatelessValue _mapUpdates;
        [SerializeField] private ColorValue _addColorValue;
        [SerializeField] private ColorValue _deleteColorValue;
        [SerializeField] private ColorValue _overwriteColorValue;
        [SerializeField] private NewLocationGraphValue _graph;
        [SerializeField] private MapUpdatePlaybackCellInfoRecordListReactiveStatefulValue _currentShowedHistory;
    }
}
