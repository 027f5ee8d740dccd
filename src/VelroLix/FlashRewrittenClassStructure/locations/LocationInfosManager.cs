/*
 * Lazily created singleton that keeps one LocationInfo per location id and drives the loading of
 * location data. createLocationInfo registers a new info, attaching the shared server and any
 * timing data that arrived before the info existed; getOrCreateLocationInfo returns an existing
 * info instead. loadLocationData passes through loadLocationTimeInfo, which continues to
 * loadLocationDataMap only for ids marked in lifsLoadedFor. That step dispatches
 * EventLocationDataLoaded at once when the info already holds parsed data, and otherwise prepares
 * a URL loader for the info's data URL.
 */
using FlashSubstitutes;
using System.Timers;
using FlashSubstitutes.flash.events;  
using VelroLix.FlashRewrittenClassStructure.net;
using VelroLix.FlashRewrittenClassStructure.loader;
using VelroLix.FlashRewrittenClassStructure.utils;
using Timer = System.Timers.Timer;

namespace VelroLix.FlashRewrittenClassStructure.locations 
{
	public class LocationInfosManager : FlashEventDispatcher
	{
		public const string EventLocationDataLoaded = "eventLocationDataLoaded";
		public const int OutrunnedDataTimeinfo = 1;
		public static LocationInfosManager __instance;
		public static bool __allowInstantiation;

		private FlashObject items;
		private FlashObject titles;
		private FlashObject lifsLoadedFor;

		private bool _isDisposed;

		private Server server;
		public FlashObject backgroundBitmapCache = new FlashObject();
		private FlashObject outrunnedData;

		public LocationInfosManager()
        {
			// Direct construction outside the instance getter logs an error but still completes.
			if (!__allowInstantiation)
				TMLogger.instance.error("LocationInfosManager is singleton");
			this.items = new FlashObject();
			this.titles = new FlashObject();
			this.lifsLoadedFor = new FlashObject();
			this.outrunnedData = new FlashObject();
		}

		public LocationInfosManager instance
		{
			get
			{
				if (!FlashSubstitutes.FlashSubstitutes.IsTrue(__instance))
				{
					// The flag is raised only around this call, so construction from here passes
					// the check.
					__allowInstantiation = true;
					__instance = new LocationInfosManager();
					__allowInstantiation = false;
				}
				return __instance;
			}
		}

		public void init(Server s)
        {
            // Must run before createLocationInfo, because each new info copies this server
            // reference.
            this.server = s;
        }

		public LocationInfo createLocationInfo(int id, int x, int y)
        {
			Cc.logch(new object[] { string.Format("LocationInfosManager createLocationInfo {0} {1}, {2}", id, x, y) });
			// A second create for the same id logs an error and returns null, leaving the
			// registered info in place; use getOrCreateLocationInfo when the id may already exist.
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(this.items[id]))
            {
				TMLogger.instance.error(string.Format("LocationInfosManager.createLocationInfo: alreay exist {0}", id));
				return null;
			}
			else {
				var li = new LocationInfo(id);
				li.Id = id;
				li.X = x;
				li.Y = y;
				li.Server = this.server;
				// Timing data stored before the info existed is applied once: only the key
				// matching OutrunnedDataTimeinfo (1) goes to setTimeData, and then the whole entry
				// is removed.
				if (FlashSubstitutes.FlashSubstitutes.IsTrue(this.outrunnedData[id]))
                {
					var pastTimingInfo = this.outrunnedData[id] as FlashObject;
					var keys = pastTimingInfo.Keys;
					for (int i = 0; i < keys.Length; i++) {
						if (((string)keys[i]) == (1.ToString()))
							li.setTimeData(pastTimingInfo[keys[i]]);
					}
					this.outrunnedData.Remove(id);
				}
				this.items[id] = li;
				return li;
			}
		}
		public LocationInfo getOrCreateLocationInfo(int id, int x, int y)
        {
			if (!FlashSubstitutes.FlashSubstitutes.IsTrue(this.items[id]))
				return this.createLocationInfo(id, x, y);
			else
				return (LocationInfo)this.items[id];
		}

		public void loadLocationData(int locationId, bool isRetry = false)
        {
			Cc.logch(new object[] { string.Format("LocationInfosManager loadLocationData id: {0}", locationId) });
			this.loadLocationTimeInfo(locationId, false);
		}

		private void loadLocationTimeInfo(int locationId, bool isRetry = false)
        {
			if (this._isDisposed)
				return;
			var li = this.getLocationInfoById(locationId);
			// Ids not marked in lifsLoadedFor stop here, without loading or dispatching anything.
			if (FlashSubstitutes.FlashSubstitutes.IsTrue(this.lifsLoadedFor[locationId]))
            {
				this.loadLocationDataMap(locationId, 0, false);
			}
		}

		private void loadLocationDataMap(int locationId, int loadAgainCounter = 0, bool isRetry = false)
        {
			Cc.logch(new object[] { "LocationInfosManager", "loadLocationDataMap id:", locationId });
			// если у нас сохранена инфа, ее грузить не нужно
			var li = this.getLocationInfoById(locationId);
			// The info must already exist, because getLocationInfoById returns null for unknown
			// ids. Data that is already parsed is reported straight away instead of being
			// reloaded.
			if (li.IsDataSetted)
            {
				this.dispatchEvent(new LocationInfoEvent(LocationInfosManager.EventLocationDataLoaded, li));
			}
			else
            {
				var loader2 = new URLLoaderWithParams();
				loader2.@params = locationId;
				loader2.url = li.getDataUrl();
				// Retries append a random query value so the request URL differs from the previous
				// attempt.
				if (isRetry)
					loader2.url += string.Format("&rnd={0}", TMath.random(1000));
			}
		}

		private LocationInfo getLocationInfoById(int locationId)
        {
			if(FlashSubstitutes.FlashSubstitutes.IsTrue(this.items[locationId]))
				return (LocationInfo)this.items[locationId];
			return null;
		}
	}
}
