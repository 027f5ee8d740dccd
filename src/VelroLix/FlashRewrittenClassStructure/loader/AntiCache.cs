/*
 * Rewrites URLs so the cache-busting "rnd" query value stays stable across runs, keeping known
 * values in the local shared object "cache" keyed by URL or path. getURL handles the query, and
 * getAntiCacheParam finds a stored value or, failing that, one taken from FlashVars, then saves
 * it. A URL with no "?" is returned unchanged.
 */
namespace VelroLix.FlashRewrittenClassStructure.loader {
	using System;
	using FlashSubstitutes;
	using FlashSubstitutes.flash.events;
	using FlashSubstitutes.flash.net;
	
	public class AntiCache : FlashEventDispatcher {
        
		/// <summary>
		/// Creates the single instance on first read, opening __allowInstantiation only around the
		/// constructor so that construction from anywhere else logs an error.
		/// </summary>
		public static AntiCache Instance {
			get {
				if (!FlashSubstitutes.IsTrue(__instance))
				{
					__allowInstantiation = true;
					__instance = new AntiCache();
					__allowInstantiation = false;
				}
				return __instance;
			}
		}
		
		public void dispose() {
			_dirdates = null;
			FlashVars = null;
		}

		public const string EventDirdatesLoaded = "ac_dirdatesloaded";

		public const string EventDirdatesLoadError = "ac_dirdatesloaderror";

		private static AntiCache __instance;

		private static bool __allowInstantiation;

		private FlashObject _dirdates;

		public FlashObject FlashVars;

		private FlashSharedObject _so;

		public bool IsOn = true;

		public AntiCache()
		{
			if (!__allowInstantiation)
			{
				TMLogger.instance.error("AntiCache is singleton");
			}
			_dirdates = new FlashObject();
			_so = FlashSharedObject.getLocal("cache", "/");
		}
		
		/// <summary>
		/// With an rnd in the query, a value that differs from the one stored for the path is saved
		/// and the URL is returned as is, while a matching value appends "&amp;rnd=" plus the
		/// stored value. Without rnd, the lookup uses the whole URL.
		/// </summary>
		public string getURL(string url) {
			string result = null;
			string paramStart = null;
			bool isURLAlreadyHasParams = false;
			if (url.IndexOf("?") != -1)
			{
				isURLAlreadyHasParams = true;
				string[] arr = url.Split('?');
				string skey = arr[0];
				string value1 = arr[1];
				FlashURLVariables v = null;
				try
				{
					v = new FlashURLVariables(value1);
				}
				catch
				{
				}
				if (FlashSubstitutes.IsTrue(v) && FlashSubstitutes.IsTrue(v["rnd"]))
				{
					if (v["rnd"] != _so.getData<string>()[skey])
					{
						_so.getData<string>()[skey] = v["rnd"];
						try
						{
							_so.flush();
						}
						catch
						{
						}
					}
					else
					{
                        paramStart = getAntiCacheParam(skey);
                    }
				}
				else
				{
					paramStart = getAntiCacheParam(url);
				}
			}
			if (FlashSubstitutes.IsTrue(paramStart))
			{
				result = url + (isURLAlreadyHasParams ? "&" : "?") + "rnd=" + paramStart;
			}
			else
			{
				result = url;
			}
			return result;
		}
		
		/// <summary>
		/// FlashVars values are cut at the first '$' and then taken after the first '?', so
		/// "a.swf?123$x" yields "123". A leading '/' is dropped on the retry, and that shorter key
		/// is the one stored.
		/// </summary>
		private string getAntiCacheParam(string url) {
			string result = null;
			if (FlashSubstitutes.IsTrue(_so.getData<string>()[url]))
			{
				result = (string)_so.getData<string>()[url];
			}
			else if (FlashSubstitutes.IsTrue(FlashVars))
			{
				result = (string)FlashVars[url];
				if (!FlashSubstitutes.IsTrue(result) && url[0] == '/')
				{
					url = url.Substring(1);
					result = (string)FlashVars[url];
				}
				if (FlashSubstitutes.IsTrue(result))
				{
					result = result.Split('$')[0].Split('?')[1];
					_so.getData<string>()[url] = result;
					try
					{
						_so.flush();
					}
					catch
					{
					}
				}
			}
			return result;
		}
		
	}
	
} 
