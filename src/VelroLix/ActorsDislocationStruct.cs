/*
 * Immutable, Unity-serializable record of an actor's place in one location: location id, local and
 * global cell coordinates, entered and left flags, and a creation time in Unix milliseconds.
 * Changes are made by building copies through the constructor.
 */
using System;
using UnityEngine;

namespace VelroLix {
    [Serializable]
    public struct ActorsDislocationStruct {
        [SerializeField]
        private int _locationId;
        public int LocationId => _locationId;

        [SerializeField]
        private Vector2Int _localCoordinates;
        public Vector2Int LocalCoordinates => _localCoordinates;

        [SerializeField]
        private Vector2Int _globalCoordinates;
        public Vector2Int GlobalCoordinates => _globalCoordinates;

        [SerializeField]
        private bool _left;
        public bool Left => _left;

        [SerializeField]
        private bool _entered;
        public bool Entered => _entered;

        [SerializeField]
        private long _timeStamp;
        public long TimeStamp => _timeStamp;

        public ActorsDislocationStruct(int locationId, Vector2Int localCoordinates, Vector2Int globalCoordinates, bool entered = false, bool left = false) {
            _locationId = locationId;
            _localCoordinates = localCoordinates;
            _globalCoordinates = globalCoordinates;
            _entered = entered;
            _left = left;
            // Stamped in the constructor, so copies from SetEntered and SetLeft carry the time
            // they were made, not the source's time.
            _timeStamp = DateTimeExtensions.GetUnixTimeMilliSeconds();
        }

        /// <summary>
        /// Returns a changed copy; the receiver keeps its values.
        /// </summary>
        public ActorsDislocationStruct SetEntered(bool entered) =>
            new ActorsDislocationStruct(LocationId, LocalCoordinates, GlobalCoordinates, entered, Left);
        public ActorsDislocationStruct SetLeft(bool left) =>
            new ActorsDislocationStruct(LocationId, LocalCoordinates, GlobalCoordinates, Entered, left);

        public override string ToString() => $"LocId: {LocationId}. Coord: {GlobalCoordinates}. Left: {Left}. Entered: {Entered}. TimeStamp: {_timeStamp}";
    }
}
