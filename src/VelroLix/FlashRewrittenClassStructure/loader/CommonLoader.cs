/*
 * Holds one lazily created loader state: an empty queue, an active-load list and a cache, plus a
 * byte array already holding the UTF text "error loading".
 */
namespace VelroLix.FlashRewrittenClassStructure.loader {
	using System;
	using FlashSubstitutes;
	using FlashSubstitutes.flash.net;
	using FlashSubstitutes.flash.utils;
	
	public class CommonLoader {

		public static CommonLoader instance
		{
			get
			{
				if (__instance == null)
				{
					__instance = new CommonLoader(true);
				}
				return __instance;
			}
		}

		private FlashArray _queue;

		private FlashArray _activeLoads;

		private FlashObject _cache;

		private FlashByteArray _errorData;

		/// <summary>
		/// Throws unless isInternal is true, which only the instance getter passes.
		/// </summary>
		public CommonLoader(bool isInternal = false)
		{
			if (!isInternal)
			{
				throw new ApplicationException("singleton");
			}
			this._queue = new FlashArray(null);
			this._activeLoads = new FlashArray(null);
			this._cache = new FlashObject();
			this._errorData = new FlashByteArray(null);
			this._errorData.WriteUTF("error loading");
		}
				
        private static CommonLoader __instance;
    }
}
