/*
 * Keeps the map objects and animations shown for one location in step with incoming data. Two
 * streams feed it: location data updates supply the object and animation lists, and object-type
 * updates supply the XML type description, a fullness mode and a reload-only flag. Once both have
 * arrived, each update of either one joins the lists with the XML types and diffs them against
 * what is already shown. It then removes stale entries from ObjectsService and passes only new or
 * changed entries to MapUpdate. Deinitialize removes whatever is still shown.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using VelroLix.XmlModels.Location.Objects;

namespace VelroLix
{
    public class ObjectsManager : MonoBehaviour, IService, ILocationUtility
    {
        [SerializeField]
        private ObjectsService _objectsService = default;
        [SerializeField]
        private List<MapObjectsStruct> _objects = default;
        [SerializeField]
        private List<MapObjectsStruct> _animations = default;
        [SerializeField]
        private BoolReactiveStatefulValue _isEditor = default;
        /// <summary>
        /// Pairs currently handed to ObjectsService; filter keeps this list in step, and
        /// Deinitialize removes its entries from the service.
        /// </summary>
        private List<TypeObjectPair> _showedObjects = new List<TypeObjectPair>();
        private List<TypeObjectPair> _showedAnimations = new List<TypeObjectPair>();
        public LocationUtilityState State { get; private set; }
        public IEnumerable<TypeObjectPair> ShowedObjects => _showedObjects;
        public IEnumerable<TypeObjectPair> ShowedAnimations => _showedAnimations;
        private IDisposable _ct1;
        private IDisposable _ct2;
        private IDisposable _ct3;
        private LocationIdXmlNodePair _lastPair;
        /// <summary>
        /// Set from ReloadOnly on each type update; during such passes, entries whose reload period
        /// is 0 are left untouched.
        /// </summary>
        private bool _lastPairIsPeriodic = false;

        public void Initialize(System.Action onFinishCallback = null, params object[] arguments)
        {
            State = LocationUtilityState.WaitingForData;
            var objectTypesLoader = GetComponent<ObjectTypesLoader>();
            var locationDataMapLoader = GetComponent<LocationDataMapLoader>();
            // ??= prevents a second subscription when Initialize is called again without
            // Deinitialize.
            _ct1 ??= locationDataMapLoader.OnDataUpdate
                .Where(l => l != null)
                .Subscribe(loader =>
                {
                    _objects = loader.Objects;
                    _animations = loader.Animations;
                    processObjects();
                });
            _ct2 ??= objectTypesLoader.ObjectTypes
                .Where(p => p != null)
                .Subscribe(onObjectType);
            // The callback runs right away, before any data has arrived.
            onFinishCallback?.Invoke();
        }        

        private void onObjectType(LocationIdXmlNodePairBoolPair pair)
        {
            _lastPair = pair.Pair;
            _lastPairIsPeriodic = pair.ReloadOnly;
            processObjects();
        }

        private void processObjects()
        {
            // Both sources are needed: whichever arrives first only stores its data, and the
            // second one triggers the first real pass.
            if (_objects == null || _lastPair == null || _animations == null)
                return;
            var objectTypes = _lastPair.Location.Locobjects.Type;
            var actions = _lastPair.Location.Actions.Action;
            var id = GetComponent<LocationController>().Id.Value;
            // Object ids are matched as strings against the XML type ids, while animations match
            // through their type's id; entries with LocationId 0 are dropped. Example: an object
            // with Id 12 joins the XML type whose Id is "12".
            var recievedObjects = objectTypes
                .Join(_objects, xml => xml.Id, o => o.Id.ToString(), (xml, o) => new TypeObjectPair(xml, o))
                .Where(p => p.Object.LocationId != 0)
                .ToList();
            var recievedAnimations = objectTypes
                .Join(_animations, xml => xml.Id, o => o.Type.Id.ToString(), (xml, o) => new TypeObjectPair(xml, o))
                .Where(p => p.Object.LocationId != 0)
                .ToList();
            // filter removes unchanged entries from the received lists, so MapUpdate gets only
            // what must be drawn or redrawn.
            filter(_showedObjects, recievedObjects, _lastPair.Fullness, _lastPair.ObjectId);
            filter(_showedAnimations, recievedAnimations, _lastPair.Fullness, _lastPair.ObjectId);
            if (recievedObjects.Any() || recievedAnimations.Any())
                _objectsService.MapUpdate(recievedObjects, recievedAnimations, actions);
        }

        private void filter(List<TypeObjectPair> showed, List<TypeObjectPair> recieved, Fullness fullness, int objectId)
        {
            // In One mode only objectId is reconciled: if it is missing from the update it is
            // removed, a different version replaces the shown one, and an equal version is not
            // redrawn.
            if (fullness == Fullness.One)
            {
                if (!recieved.Where(r => r.Object.Id == objectId).Any())
                {
                    var r = showed.Where(s => s.Object.Id == objectId);
                    // A periodic pass does not remove an entry whose reload period is 0.
                    if (r.Any() && (!_lastPairIsPeriodic || r.First().Type.Reload_period.ToInt32() != 0))
                    {
                        // Removal tries the animation registry first and falls back to objects;
                        // finding it in neither throws here, while the replace branches below
                        // tolerate that in the editor.
                        if (!_objectsService.RemoveAnimation(r.First()))
                            if (!_objectsService.RemoveObject(r.First()))
                                throw new ApplicationException("Can't find object");
                        showed.Remove(r.First());
                    }
                }
                else
                {
                    var s = showed.Where(o => o.Object.Id == objectId).ToList();
                    var recyvedOne = recieved.First(o => o.Object.Id == objectId);
                    if (s.Any())
                    {
                        if (s.First().Equals(recyvedOne))
                            recieved.Remove(recyvedOne);
                        else
                        {
                            if (!_objectsService.RemoveAnimation(s.First()))
                                if (!_objectsService.RemoveObject(s.First()))
                                    if (!_isEditor.Value)
                                        throw new ApplicationException("Can't find object");
                            showed.Remove(s.First());
                        }
                    }
                }
            }
            else
            {
                // Every shown entry is reconciled, except that Reloaded mode only touches types
                // whose Reload is "1".
                for (int i = 0; i < showed.Count; i++)
                {
                    var showedObject = showed[i];
                    if (fullness == Fullness.Reloaded && showedObject.Type.Reload != "1")
                        continue;
                    if (_lastPairIsPeriodic && showedObject.Type.Reload_period.ToInt32() == 0)
                        continue;
                    var recyvedObject = recieved.Where(o => o.Object.Id == showedObject.Object.Id);
                    if (recyvedObject.Any())
                    {
                        var _obj = recyvedObject.First();
                        if (!_obj.Equals(showedObject))
                        {
                            if (!_objectsService.RemoveAnimation(showedObject))
                                if (!_objectsService.RemoveObject(showedObject))
                                    if (!_isEditor.Value)
                                        throw new ApplicationException("Can't find object");
                            // i-- makes up for RemoveAt shifting the list. Example: with [A,B,C],
                            // removing B at index 1 sets i to 0, and the loop then moves to 1,
                            // which now holds C.
                            showed.RemoveAt(i--);
                        }
                        else
                            recieved.Remove(_obj);
                    }
                    else
                    {
                        // A shown entry missing from the update is removed, and a failure here
                        // throws even in the editor.
                        if (!_objectsService.RemoveAnimation(showedObject))
                            if (!_objectsService.RemoveObject(showedObject))
                                throw new ApplicationException("Can't find object");
                        showed.RemoveAt(i--);
                    }
                }
            }
            // Whatever is left in received, new or changed, is recorded as shown; in One mode this
            // includes received entries other than objectId.
            for (int i = 0; i < recieved.Count; i++)
                showed.Add(recieved[i]);
        }

        /// <summary>
        /// Builds a newline-separated list of "id, type id" lines, starting with an empty line.
        /// </summary>
        private object printAnimations(List<MapObjectsStruct> animations)
        {
            var str = new StringBuilder();
            str.AppendLine();
            for (int i = 0; i < animations.Count; i++)
            {
                var o = animations[i];
                str.AppendLine(o.Id.ToString() + ", " + o.Type.Id.ToString());
            }
            return str.ToString();
        }

        /// <summary>
        /// Same layout as printAnimations, but with object ids only.
        /// </summary>
        private string printObjects(List<MapObjectsStruct> objects)
        {
            var str = new StringBuilder();
            str.AppendLine();
            for (int i = 0; i < objects.Count; i++)
            {
                var o = objects[i];
                str.AppendLine(o.Id.ToString());
            }
            return str.ToString();
        }

        public void Deinitialize(System.Action onFinishCallback = null, params object[] arguments)
        {
            _ct1?.Dispose(); _ct1 = null;
            _ct2?.Dispose(); _ct2 = null;
            _ct3?.Dispose(); _ct3 = null;
            State = LocationUtilityState.Disabled;
            _lastPair = null;
            // Removal failures are ignored here, unlike in filter. _objects and _animations keep
            // their values, but because _lastPair is null, processing after the next Initialize
            // waits for a new type update.
            for (int i = 0; i < _showedObjects.Count; i++)
                if (!_objectsService.RemoveAnimation(_showedObjects[i]))
                    _objectsService.RemoveObject(_showedObjects[i]);
            for (int i = 0; i < _showedAnimations.Count; i++)
                if (!_objectsService.RemoveAnimation(_showedAnimations[i]))
                    _objectsService.RemoveObject(_showedAnimations[i]);
            _showedObjects.Clear();
            _showedAnimations.Clear();
            onFinishCallback?.Invoke();
        }
    }
}
