/*
 * Adds an inactivity timeout to one FlashURLLoader or FlashLoader. addTimeoutError subscribes to
 * the loader's events, using those of ContentLoaderInfo for a FlashLoader. Each open or progress
 * event restarts a timer, and if the timer runs out, onTimeout dispatches an ioError with the text
 * "timeout". Completion, ioError or securityError, including that synthetic one, cancel the timer
 * and unsubscribe every listener.
 */
namespace VelroLix.FlashRewrittenClassStructure.loader {
	using System;
	using FlashSubstitutes;
	using FlashSubstitutes.flash.events;
	using FlashSubstitutes.flash.display;
	using FlashSubstitutes.flash.net;
	using FlashSubstitutes.flash.utils;
	
	public class LoaderEnhancer {
		
		public const string TimeoutErrorText = "timeout";
		
		public FlashURLLoader urlLoader;
		
		public FlashLoader loader;

		private int _timeout;

		private uint _timeoutTId;
		
		/// <summary>
		/// Any other argument type is logged and leaves both fields null, so later calls do
		/// nothing.
		/// </summary>
		public LoaderEnhancer(object loader) {
            if (loader is FlashURLLoader) {
                urlLoader = loader as FlashURLLoader;
            } else if (loader is FlashLoader) {
                this.loader = loader as FlashLoader;
            } else {
                TMLogger.instance.error("LoaderEnhancer: only URLLoader & Loader supported");
            }
		}
		
		/// <summary>
		/// No timer starts here. The countdown begins with the first open or progress event, so a
		/// load that never opens does not time out.
		/// </summary>
		public void addTimeoutError(int timeout) {
			_timeout = timeout;
			if (FlashSubstitutes.IsTrue(loader))
			{
				loader.ContentLoaderInfo.addEventListener("open", prolongTimeout, false, 0, false);
				loader.ContentLoaderInfo.addEventListener("progress", prolongTimeout, false, 0, false);
				loader.ContentLoaderInfo.addEventListener("Complete", cancelTimeoutAndRemoveTimeoutListeners, false, 0, false);
				loader.ContentLoaderInfo.addEventListener("ioError", cancelTimeoutAndRemoveTimeoutListeners, false, 0, false);
				loader.ContentLoaderInfo.addEventListener("securityError", cancelTimeoutAndRemoveTimeoutListeners, false, 0, false);
			}
			else if (FlashSubstitutes.IsTrue(urlLoader))
			{
				urlLoader.addEventListener("open", prolongTimeout, false, 0, false);
				urlLoader.addEventListener("progress", prolongTimeout, false, 0, false);
				urlLoader.addEventListener("Complete", cancelTimeoutAndRemoveTimeoutListeners, false, 0, false);
				urlLoader.addEventListener("ioError", cancelTimeoutAndRemoveTimeoutListeners, false, 0, false);
				urlLoader.addEventListener("securityError", cancelTimeoutAndRemoveTimeoutListeners, false, 0, false);
			}
		}
		
		/// <summary>
		/// Clearing first keeps at most one timer pending, so with a timeout of 5000 the error
		/// fires 5000 after the latest open or progress event.
		/// </summary>
		private void prolongTimeout(FlashEvent e) {
			cancelTimeout(null);
			_timeoutTId = FlashUtils.setTimeout((FlashFunction)new Action(onTimeout), _timeout);
		}
		
		/// <summary>
		/// A handle of 0 means no timer is pending, so repeated calls do nothing.
		/// </summary>
		private void cancelTimeout(FlashEvent e) {
			if (_timeoutTId != 0)
			{
				FlashUtils.clearTimeout(_timeoutTId);
				_timeoutTId = 0;
			}
		}
		
		private void onTimeout() {
			if (FlashSubstitutes.IsTrue(loader))
			{
				loader.ContentLoaderInfo.dispatchEvent(new FlashIOErrorEvent("ioError", false, false, TimeoutErrorText));
			}
			else if (FlashSubstitutes.IsTrue(urlLoader))
			{
				urlLoader.dispatchEvent(new FlashIOErrorEvent("ioError", false, false, TimeoutErrorText));
			}
		}
		
		/// <summary>
		/// Runs on the first terminal event and from dispose with a null event. After it runs, open
		/// and progress no longer restart the timer.
		/// </summary>
		private void cancelTimeoutAndRemoveTimeoutListeners(FlashEvent e) {
			cancelTimeout(e);
			if (FlashSubstitutes.IsTrue(loader))
			{
				loader.ContentLoaderInfo.removeEventListener("open", prolongTimeout);
				loader.ContentLoaderInfo.removeEventListener("progress", prolongTimeout);
				loader.ContentLoaderInfo.removeEventListener("Complete", cancelTimeoutAndRemoveTimeoutListeners);
				loader.ContentLoaderInfo.removeEventListener("ioError", cancelTimeoutAndRemoveTimeoutListeners);
				loader.ContentLoaderInfo.removeEventListener("securityError", cancelTimeoutAndRemoveTimeoutListeners);
			}
			else if (FlashSubstitutes.IsTrue(urlLoader))
			{
				urlLoader.removeEventListener("open", prolongTimeout);
				urlLoader.removeEventListener("progress", prolongTimeout);
				urlLoader.removeEventListener("Complete", cancelTimeoutAndRemoveTimeoutListeners);
				urlLoader.removeEventListener("ioError", cancelTimeoutAndRemoveTimeoutListeners);
				urlLoader.removeEventListener("securityError", cancelTimeoutAndRemoveTimeoutListeners);
			}
		}
		
		/// <summary>
		/// Drops both loader references, so a later addTimeoutError call finds neither loader and
		/// does nothing.
		/// </summary>
		internal void dispose() {
			cancelTimeoutAndRemoveTimeoutListeners(null);
			loader = null;
			urlLoader = null;
		}
		
	}
	
} 
