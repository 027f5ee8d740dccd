/*
 * Stores one location's map data: objects, animations and transitions, each in a dictionary keyed
 * by a string built from two numbers, plus neighbour ids, a byte array and a dirty flag. Each Set
 * method replaces a dictionary's contents, detaching onDirty from the old entries and attaching it
 * to the new ones, so SetDirty on any current entry marks the whole location dirty. The
 * dictionaries stay null until their setter first runs, and the Get, Contains and
 * GetObjects/GetAnimations accessors then throw NullReferenceException, which the Registered
 * methods let callers test for. Transitions are grouped in a list per cell because several may
 * share one X,Y.
 */
using System;
using System.Collections.Generic;
using VelroLix;

namespace VelroLix
{
    public class LocationInfo
    {
        public int Id;
        public bool IsDirty;
        public string Name;

        #region cached fields
        /// <summary>
        /// Indexes the dictionary directly, so a missing id/type pair throws KeyNotFoundException;
        /// ContainsObject uses the same key.
        /// </summary>
        public MapObjectsStruct GetObject(uint id, uint typeId) => _objects[getKey(id, typeId)];
        public MapObjectsStruct GetAnimation(uint id, uint typeId) => _animations[getKey(id, typeId)];
        /// <summary>
        /// Returns the stored list of every transition on that cell; a cell with none throws
        /// KeyNotFoundException instead of giving an empty sequence.
        /// </summary>
        public IEnumerable<MapTransitionsStruct> GetTransitions(int x, int y) => _transitions[getKey(x, y)];
        public bool ContainsObject(uint id, uint typeId) => _objects.ContainsKey(getKey(id, typeId));
        public bool ContainsAnimation(uint id, uint typeId) => _animations.ContainsKey(getKey(id, typeId));
        public bool ContainsTransition(int x, int y) => _transitions.ContainsKey(getKey(x, y));
        public bool ObjectsAreRegistered() => _objects != null;
        public bool AnimationsAreRegistered() => _animations != null;
        public bool TransitionsAreRegistered() => _transitions != null;
        public bool NeighboursAreRegistered() => _neighbours != null;
        
        private Dictionary<string, MapObjectsStruct> _objects = null;
        private Dictionary<string, MapObjectsStruct> _animations = null;
        private Dictionary<string, List<MapTransitionsStruct>> _transitions = null;
        private IEnumerable<int> _neighbours;
        /// <summary>
        /// Builds the lookup key, e.g. id 12 and typeId 3 give "12_3"; the same pair always yields
        /// the same key, which is what ties Set and Get together.
        /// </summary>
        string getKey(uint id, uint typeId) => string.Format("{0}_{1}", id, typeId);
        /// <summary>
        /// Same format for cells, e.g. x -1, y 5 give "-1_5"; these keys live only in _transitions,
        /// so they cannot clash with object keys.
        /// </summary>
        string getKey(int x, int y) => string.Format("{0}_{1}", x, y);
        #endregion

        #region Мета-данные, используемые клиентом
        public UnityEngine.Vector2Int Coordinates;
        #endregion

        public IEnumerable<MapObjectsStruct> GetObjects() => _objects.Values;
        public IEnumerable<MapObjectsStruct> GetAnimations() => _animations.Values;
        public IEnumerable<int> GetNeightbours() => _neighbours;

        byte[] _bin = null;
        public byte[] GetBin() => _bin;

        /// <summary>
        /// Unsubscribes every old animation before clearing, so a removed entry's SetDirty no
        /// longer flags this location. An id/type pair repeated in the input makes Dictionary.Add
        /// throw, leaving the entries before it added and subscribed.
        /// </summary>
        internal void SetAnimations(IEnumerable<MapObjectsStruct> objects)
        {
            if (_animations == null)
                _animations = new Dictionary<string, MapObjectsStruct>();
            else
                foreach (var kvp in _animations)
                {
                    // отписка от ушедших
                    kvp.Value.OnDirty -= onDirty;
                    // Appends to the entry's trace text rather than replacing it, so an object
                    // moved between lists reads "Subscribed and then Unsubscribed".
                    kvp.Value.DebugInfo = kvp.Value.DebugInfo == null ? "Unsubscribed" : kvp.Value.DebugInfo + " and then Unsubscribed";
                }
            // Clearing after the unsubscribe loop is required; clearing first would leave the old
            // handlers attached with no way to reach them.
            _animations.Clear();

            // подписка на новых
            foreach (var i in objects)
            {
                _animations.Add(getKey(i.Id, i.Type.Id), i);
                i.OnDirty += onDirty;
                i.DebugInfo = i.DebugInfo == null ? "Subscribed" : i.DebugInfo + " and then Subscribed";
            }
        }

        /// <summary>
        /// Same replace-and-resubscribe sequence as SetAnimations, applied to the objects
        /// dictionary.
        /// </summary>
        internal void SetObjects(IEnumerable<MapObjectsStruct> objects)
        {
            if (_objects == null)
                _objects = new Dictionary<string, MapObjectsStruct>();
            else
                foreach (var kvp in _objects)
                {
                    // отписка от ушедших
                    kvp.Value.OnDirty -= onDirty;
                    kvp.Value.DebugInfo = kvp.Value.DebugInfo == null ? "Unsubscribed" : kvp.Value.DebugInfo + " and then Unsubscribed";
                }
            _objects.Clear();

            // подписка на новых
            foreach (var i in objects)
            {
                _objects.Add(getKey(i.Id, i.Type.Id), i);
                i.OnDirty += onDirty;
                i.DebugInfo = i.DebugInfo == null ? "Subscribed" : i.DebugInfo + " and then Subscribed";
            }
        }

        /// <summary>
        /// Unsubscribes every transition in every cell list before clearing, then rebuilds the
        /// lists from the input.
        /// </summary>
        internal void SetTransitions(IEnumerable<MapTransitionsStruct> transitions)
        {
            if (_transitions == null)
                _transitions = new Dictionary<string, List<MapTransitionsStruct>>();
            else
                foreach (var kvp in _transitions)
                    for (int i = 0; i < kvp.Value.Count; i++)
                    {
                        // отписка от ушедших
                        kvp.Value[i].OnDirty -= onDirty;
                        kvp.Value[i].DebugInfo = kvp.Value[i].DebugInfo == null ? "Unsubscribed" : kvp.Value[i].DebugInfo + " and then Unsubscribed";
                    }
            _transitions.Clear();

            // подписка на новых
            foreach (var i in transitions)
            {
                // Creates a cell's list on the first transition there; later ones with the same
                // X,Y join it, so duplicates never throw here.
                if (!_transitions.ContainsKey(getKey(i.X, i.Y)))
                    _transitions.Add(getKey(i.X, i.Y), new List<MapTransitionsStruct>());
                _transitions[getKey(i.X, i.Y)].Add(i);
                i.OnDirty += onDirty;
                i.DebugInfo = i.DebugInfo == null ? "Subscribed" : i.DebugInfo + " and then Subscribed";
            }
        }

        /// <summary>
        /// Stores the given sequence itself; it is enumerated only when GetNeightbours' result is
        /// read, so later changes to the source show through.
        /// </summary>
        internal void SetNeighbours(IEnumerable<int> neighbours)
        {
            _neighbours = neighbours;
        }

        internal void SetBin(byte[] bin)
        {
            _bin = bin;
        }

        /// <summary>
        /// Only ever sets the flag; nothing in this class clears it, so resetting IsDirty falls to
        /// whoever reads it.
        /// </summary>
        private void onDirty() => IsDirty = true;

    }
}
