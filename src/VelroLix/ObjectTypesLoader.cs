/*
 * Loads the object types and actions of a location from the server, publishes each parsed location
 * through the ObjectTypes stream and keeps the global map data in step. Initialize reacts to the
 * editor flag. Outside the editor it starts a load and subscribes to hero arrival, external
 * refresh queries and bonus actions, each of which calls requestAllObjects with its own reload
 * options; in the editor it drops those subscriptions and the periodic reloads. requestAllObjects
 * waits for a nonzero location id and builds the request URL. In game mode it parses one XML
 * answer that can hold many locations; in editor mode it chains two admin requests and merges
 * their answers into a single location. A 10-second periodic reload runs while the last parsed
 * location asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UniRx;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VelroLix
{
	public class ObjectTypesLoader : MonoBehaviour, IService, ILoader
	{
		[SerializeField]	private StringValue _objecttypesXmlUrl;
		[SerializeField]	private IHttpServerContainer _server;
		[SerializeField]	private IntVector2IntDictionaryValue _locationGlobalCoordinatesByIds;
		[SerializeField]	private IntStringDictionaryValue _locationNamesByIds;
		[SerializeField]	private IntValue _heroLocationId;
		[SerializeField]	private StringReactiveStatefulValue _locationNameValue;
		[SerializeField]	private NewLocationGraphValue _mapGraph;
		[SerializeField]	private IntReactiveStatefulValue _activeLocationIdValue;
		[SerializeField] private Location.Objects.LocationObjectsRefreshQueryReactiveStatelessValue _refreshQueries;
		[SerializeField] private Chat.Interfaces.JsActionReactiveValueSubscriberInterfaceInterfaceContainer _bonuses;
		[SerializeField] private BoolReactiveStatefulValue _isEditor;
		[SerializeField] private StringValue _editorCookieString;

		/// <summary>
		/// Grows by one entry per location parsed in game mode; only Deinitialize empties it.
		/// </summary>
		public List<LocationIdXmlNodePair> ObjectTypeXmlStorage = new List<LocationIdXmlNodePair>();
		/// <summary>
		/// Holds the latest published pair. Each parsed location overwrites it, and ObjectTypes
		/// exposes it as a read-only stream.
		/// </summary>
		public ReactiveProperty<LocationIdXmlNodePairBoolPair> _objectTypes = new ReactiveProperty<LocationIdXmlNodePairBoolPair>();

		/// <summary>
		/// Records whether the requested location's entry reports its period object as present.
		/// </summary>
		private bool _isPresent;
		private LocationController _idHolder;

		private IDisposable _ct;
		private IDisposable _ct1;
		private IDisposable _ct2;
		private IDisposable _heroWalksHereCt;
		private IDisposable _isEditorCt;
		private IDisposable _externalRefreshQueriesCt;
		private IDisposable _periodicRefreshesCt;
		private IDisposable _bonusesCt;
		
		public LoaderState State { get; private set; }

		public IObservable<LocationIdXmlNodePairBoolPair> ObjectTypes => _objectTypes;

		/// <summary>
		/// Holds the most recent request URL; Deinitialize resets it to null.
		/// </summary>
		public string WhatWeAreRequestingFor;

		public void Initialize(Action onFinishCallback = null, params object[] arguments)
		{
			// Every value of the editor flag runs this handler. True tears down the game-mode
			// subscriptions, and false starts a full load and creates whichever subscriptions are
			// still null.
			_isEditor.ReactiveValue.Subscribe(isEditor =>
			{
				if (isEditor)
				{
					// _isEditorCt is left in place here, so it keeps reacting to later flag
					// changes.
					_heroWalksHereCt?.Dispose();
					_heroWalksHereCt = null;
					_externalRefreshQueriesCt?.Dispose();
					_externalRefreshQueriesCt = null;
					_bonusesCt?.Dispose();
					_bonusesCt = null;
					_ct1?.Dispose();
					_ct1 = null;
					_ct?.Dispose();
					_ct = null;
					_ct2?.Dispose();
					_ct2 = null;

					turnOffPeriodicReloads();
				}
				else
				{
					State = LoaderState.WaitingForRequiredData;
					_idHolder = GetComponent<LocationController>();

					// The caller's callback is handed to this load, so it fires once this load's
					// answer has been handled, not when Initialize returns.
					requestAllObjects(onFinishCallback);

					// Each null check stops a repeated false value from adding a second
					// subscription. This first one reloads in full whenever the active location id
					// equals this location's nonzero id.
					if (_heroWalksHereCt == null)
						_heroWalksHereCt = _activeLocationIdValue.ReactiveValue
						                                         .Where(id => id != 0 && id == _idHolder.Id.Value)
						                                         .Subscribe(_ => requestAllObjects(reloadOnly: false));

					if (_externalRefreshQueriesCt == null)
						_externalRefreshQueriesCt = _refreshQueries.ReactiveValue.Subscribe(onNewRefreshQuery);

					if (_bonusesCt == null)
					{
						_bonusesCt = _bonuses.Interface.ReactiveValue.Subscribe(onBonus);
					}

					// Calls onNewRefreshQuery with a full query for each value the editor flag
					// stream emits, so switching modes reloads everything in the new mode.
					if (_isEditorCt == null)
						_isEditorCt = _isEditor.ReactiveValue
						                       .Subscribe(_ => onNewRefreshQuery(new Location.Objects.LocationObjectsRefreshQuery(all: true)));
				}
			});
		}

		private void onBonus(Markup.JsActionMarkupEvent bonus)
		{
			// Acts only on actions whose first two parameters are custom_action and reloadobjects.
			// A third parameter names one object to reload; without it the whole location reloads
			// in full.
			if (bonus.Parameters.Count >= 2 && bonus.Parameters[0] == "custom_action" && bonus.Parameters[1] == "reloadobjects")
			{
				if (bonus.Parameters.Count > 2)
				{
					var objId = bonus.Parameters[2].ToInt32();
					requestAllObjects(reloadOnly: true, objectId: objId);
				}
				else
					requestAllObjects(reloadOnly: false);
			}
		}

		/// <summary>
		/// Editor context menu entries that publish full or partial refresh queries into the same
		/// stream onNewRefreshQuery listens to.
		/// </summary>
		[ContextMenu("Refresh All")]
		private void all()
		{
			_refreshQueries.Publish(new Location.Objects.LocationObjectsRefreshQuery(all: true));
		}
		
		[ContextMenu("Refresh NotAll")]
		private void notAll()
		{
			_refreshQueries.Publish(new Location.Objects.LocationObjectsRefreshQuery(all: false));
		}

		private void onNewRefreshQuery(Location.Objects.LocationObjectsRefreshQuery query)
		{
			// A query for a single object (ObjectId of 0 or more) is acted on only if that object
			// is currently shown here as an object or an animation. Otherwise All chooses between
			// a full load and a reload.
			if (query.ObjectId >= 0)
			{
				if (
					GetComponent<ObjectsManager>().ShowedAnimations.Where(a => a.Object.Id == query.ObjectId).Any()
					||
					GetComponent<ObjectsManager>().ShowedObjects.Where(a => a.Object.Id == query.ObjectId).Any()
				   )
					requestAllObjects(reloadOnly: true, objectId: query.ObjectId);
			}
			else requestAllObjects(reloadOnly: !query.All);
		}

		/// <summary>
		/// Defers the request until the location id is nonzero and takes only one id, so a call
		/// made before the id is set runs once the id arrives.
		/// </summary>
		private void requestAllObjects(Action onFinishCallback = null,
		                               bool reloadOnly        = false,
		                               int objectId           = -1, string postfix = null)
		{
			_ct1 = _idHolder.Id
				.Where(id => id != 0)
				.Take(1)
				.Subscribe(id =>
				           {
					           // The editor flag is read when the id arrives, not when the call
					           // was made.
					           if (!_isEditor.Value)
					           {
						           State = LoaderState.Requesting;

						           var uri = UnityWebRequest.UnEscapeURL(_objecttypesXmlUrl.Value);
						           // Example: an unescaped URL containing locationdata and ending
						           // in "&v=..." keeps only the part before "&v=" and has
						           // locationdata replaced by objecttype. It then gets "&u=<id>",
						           // plus "&r=1" for a reload, "&o=<objectId>" for a single object
						           // and any postfix.
						           if (uri.Contains("&v=")) uri = uri.Split(new string[] {"&v="}, StringSplitOptions.None)[0];
						           if (uri.Contains("locationdata"))
						           {
							           uri = uri.Replace("locationdata", "objecttype");
						           }

						           var str = $"{uri}&u={id}";
						           if (reloadOnly) str += "&r=1";
						           if (objectId >= 0)
							           str += $"&o={objectId}";
						           if (!string.IsNullOrEmpty(postfix))
							           str += postfix;

						           WhatWeAreRequestingFor = str;

						           // Take(1) makes this handler act on only the first answer to
						           // the request.
						           _ct = _server.Interface.GetRequestStringObservable(str)
						                        .Take(1)
						                        .Subscribe(str =>
						                                   {
							                                   XmlModels.Location.Objects.Root a = null;
							                                   try
							                                   {
								                                   a = str.ToXml<XmlModels.Location.Objects.Root>();
							                                   }
							                                   catch (Exception)
							                                   {
								                                   // A parse failure is logged and read as an answer
								                                   // with no locations, so the load still finishes.
								                                   Debug.LogError("Can't parse! " + str);
								                                   a = new XmlModels.Location.Objects.Root { Location = new List<XmlModels.Location.Objects.Location>() };
							                                   }

							                                   // Every location in the answer is handled, not just
							                                   // the requested one. Each one updates the graph's
							                                   // name for it and its entry in the global
							                                   // coordinates table, and an id already in the table
							                                   // has its coordinates overwritten.
							                                   foreach (var location in a.Location)
							                                   {
								                                   var locationId = Convert.ToInt32(location.LocID);
								                                   var name = location.Title;
								                                   _mapGraph.Value.SetLocationName(locationId, name);
								                                   
								                                   if (!_locationGlobalCoordinatesByIds.Value.ContainsKey(locationId))                                     _locationGlobalCoordinatesByIds.Value.Add(locationId, new Vector2Int(location.LocX.ToInt32(), location.LocY.ToInt32()));
								                                   else _locationGlobalCoordinatesByIds.Value[locationId] = new Vector2Int(location.LocX.ToInt32(), location.LocY.ToInt32());
								                                   
								                                   // Publishes the title as the shown location name
								                                   // only for the hero's current location.
								                                   if (locationId == _heroLocationId.Value)
								                                   {
									                                   _locationNameValue.Publish(name);
								                                   }

								                                   // Fullness is Objects when one object was asked for,
								                                   // else Refresh for a reload, else All; for example,
								                                   // objectId 7 gives Objects even when reloadOnly is
								                                   // true.
								                                   var pair = new LocationIdXmlNodePair
									                                   (locationId,
									                                    location,
									                                    objectId >= 0
										                                    ? Fullness.Objects
										                                    : reloadOnly
											                                    ? Fullness.Refresh
											                                    : Fullness.All, objectId);
								                                   ObjectTypeXmlStorage.Add(pair);

								                                   var locObjects = location.Locobjects;
								                                   var types = locObjects.Type;
								                                   // A location asks for periodic reloads if any of its
								                                   // types has Reload_period 1 or its period object is
								                                   // present.
								                                   var periodical = false;
								                                   foreach (var type in types)
								                                   {
									                                   if (Convert.ToInt32(type.Reload_period) == 1)
									                                   {
										                                   periodical = true;
									                                   }
								                                   }

								                                   if (Convert.ToInt32(location.LocPeriodObject.Present) == 1)
									                                   periodical = true;

								                                   if (id == location.LocID.ToInt32())
									                                   _isPresent = Convert.ToInt32(location.LocPeriodObject.Present) == 1;

								                                   // This is decided per location in order, so the last
								                                   // location in the answer decides whether periodic
								                                   // reloads stay on.
								                                   if (periodical)
								                                   {
									                                   turnOnPeriodicReloads();
								                                   }
								                                   else
								                                   {
									                                   turnOffPeriodicReloads();
								                                   }

								                                   // ReloadOnly on the published pair is true only for
								                                   // a reload of the requested location whose period
								                                   // object is present.
								                                   _objectTypes.Value = new LocationIdXmlNodePairBoolPair(pair,
									                                   reloadOnly && id == location.LocID.ToInt32() &&
									                                   Convert.ToInt32(location.LocPeriodObject.Present)
									                                    == 1);
							                                   }

							                                   State = LoaderState.Loaded;
							                                   onFinishCallback?.Invoke();
						                                   });
					           }
					           else
					           {
						           State = LoaderState.Requesting;
						           // Editor mode fetches the types list first, then the actions
						           // list, both with the editor cookie. The rnd value is drawn
						           // from 1000 to 9999, so the URL varies between calls.
						           string url = NetworkExtensions.FormatAdminUrl($"/mods/scripts/locobjectsxml.php?t=objecttype&u={id}&rnd={UnityEngine.Random.Range(1000,10000)}");
						           
						           WhatWeAreRequestingFor = url;


						           _ct = _server.Interface.GetRequestStringObservable(url, _editorCookieString.Value)
						                        .Take(1)
						                        .Subscribe(typesStr =>
						                                   {
							                                   url = NetworkExtensions.FormatAdminUrl($"/mods/scripts/locobjectsxml.php?t=actions&u={id}&rnd={UnityEngine.Random.Range(1000,10000)}");
						                                   
							                                   WhatWeAreRequestingFor = url;

							                                   // The actions request starts only after the types
							                                   // answer arrives, and its subscription is kept in
							                                   // _ct2.
							                                   _ct2 = _server.Interface.GetRequestStringObservable(url, _editorCookieString.Value)
							                                                .Take(1)
							                                                .Subscribe(objectsStr =>
							                                                           {
								                                                           VelroLix.XmlModels.Location.ObjectTypes.Editor.Root types = null;
								                                                           try
								                                                           {
									                                                           types = typesStr.ToXml<VelroLix.XmlModels.Location.ObjectTypes.Editor.Root>();
								                                                           }
								                                                           catch (Exception)
								                                                           {
									                                                           Debug.LogError("Can't parse types! " + typesStr);
								                                                           }
								                                                           
								                                                           VelroLix.XmlModels.Location.ObjectActions.Editor.Root actions = null;
								                                                           try
								                                                           {
									                                                           actions = objectsStr.ToXml<VelroLix.XmlModels.Location.ObjectActions.Editor.Root>();
								                                                           }
								                                                           catch (Exception)
								                                                           {
									                                                           Debug.LogError("Can't parse actions! " + objectsStr);
								                                                           }

								                                                           if (types == null || actions == null)
								                                                           {
									                                                           // An answer that can't be parsed adds nothing, but the load
									                                                           // still finishes.
									                                                           State = LoaderState.Loaded;
									                                                           onFinishCallback?.Invoke();
									                                                           return;
								                                                           }

								                                                           // Builds one location from the two answers, using
								                                                           // the parsed type and action lists, the requested
								                                                           // id, and a period object marked not present.
								                                                           var location = new VelroLix.XmlModels.Location.Objects.Location();
								                                                           {
									                                                           var locobjects = new VelroLix.XmlModels.Location.Objects.Locobjects();
									                                                           locobjects.Type = types.Type;

									                                                           var actions1 = new VelroLix.XmlModels.Location.Objects.Actions();
									                                                           actions1.Action = actions.Action;
									                                                           
									                                                           location.LocID = id.ToString();
									                                                           location.Locobjects = locobjects;
									                                                           location.Actions = actions1;

									                                                           location.LocPeriodObject = new VelroLix.XmlModels.Location.Objects.LocPeriodObject(){Present = "0"};
								                                                           }
								                                                           
								                                                           // Editor loads are always published as All with
								                                                           // ReloadOnly false, whatever reload options were
								                                                           // asked for, and periodic reloads are switched off.
								                                                           var pair = new LocationIdXmlNodePair
									                                                           (id,
									                                                            location,
									                                                            Fullness.All, objectId);

								                                                           turnOffPeriodicReloads();

								                                                           if (_objectTypes == null) Debug.LogError("_objectTypes == default");
								                                                           if (location == null) Debug.LogError("location == location");
								                                                           if (location.LocID == null) Debug.LogError("location.LocID == location.LocID");
								                                                           if (location.LocPeriodObject == null) Debug.LogError("location.LocPeriodObject == location.LocPeriodObject");
								                                                           
								                                                           _objectTypes.Value = new LocationIdXmlNodePairBoolPair(pair, false);

								                                                           State = LoaderState.Loaded;
								                                                           onFinishCallback?.Invoke();
							                                                           });
						                                   });
					           }
				           });
		}

		/// <summary>
		/// Starts a single 10-second timer whose every tick asks for a reload with "&amp;rp=1"
		/// appended. The null check keeps repeated calls from stacking timers.
		/// </summary>
		void turnOnPeriodicReloads()
		{
			if (_periodicRefreshesCt == null)
				_periodicRefreshesCt = Observable.Interval(TimeSpan.FromSeconds(10.0))
				                                 .Subscribe(_ => requestAllObjects(reloadOnly: true, postfix: "&rp=1"));
		}

		void turnOffPeriodicReloads()
		{
			_periodicRefreshesCt?.Dispose();
			_periodicRefreshesCt = null;
		}

		/// <summary>
		/// Disposes the request, trigger and timer subscriptions, empties the stored pairs and
		/// marks the loader disabled before calling back.
		/// </summary>
		public void Deinitialize(Action onFinishCallback = null, params object[] arguments)
		{
			_ct?.Dispose();
			_ct1?.Dispose();
			_heroWalksHereCt?.Dispose();
			_externalRefreshQueriesCt?.Dispose();
			_bonusesCt?.Dispose();

			State = LoaderState.Disabled;
			WhatWeAreRequestingFor = null;
			
			ObjectTypeXmlStorage.Clear();

			_bonusesCt = null;
			_externalRefreshQueriesCt = null;
			_heroWalksHereCt = null;
			_ct1 = null;
			_ct = null;
			_ct2?.Dispose();
			_ct2 = null;
			turnOffPeriodicReloads();
			onFinishCallback?.Invoke();
		}
	}
}
